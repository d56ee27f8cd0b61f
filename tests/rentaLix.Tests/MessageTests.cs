/*
 * Exercises the inbox, sent box, message detail, delete, compose and draft screens against the
 * server's in-memory mail store. Box rebuilds a user's box in the app's display order, so a test
 * index matches a row number. Rows counts the rows listed in a rendered screen. Tests compare the
 * screen and MessagePageViewModel.Current against State, and several check State.Mails or
 * State.Drafts after an action.
 */
using rentaLix.ViewModels;
using RentalixServer;
using Xunit;

namespace rentaLix.Tests
{
    public class MessageTests : AppTest
    {
        // Logs in and opens the Message page from the menu (the inbox).
        string Inbox(string user = "alice", string password = "alice1")
        {
            Login(user, password);
            return Run("menu", "tap Message");
        }

        /// <summary>
        /// Single throws when no user, or more than one, has that name, so a mistyped name fails
        /// the test at once.
        /// </summary>
        int Id(string user) => State.Users.Single(u => u.UserName == user).User_Idx;

        // The user's box (0 inbox, 1 sent), newest first, as the server holds it.
        List<Mail> Box(string user, int box) => State.Mails.Where(m => m.OwnerID == Id(user) && m.Box == box)
            .OrderByDescending(m => m.SendDate).ThenByDescending(m => m.MailID).ToList();

        /// <summary>
        /// Each listed row renders as one screen line containing ". row ", so this counts the rows
        /// of every page loaded so far.
        /// </summary>
        static int Rows(string screen) => screen.Split('\n').Count(l => l.Contains(". row "));

        [Fact]
        public void InboxListsTenNewestWithUnreadMarkedAndSentSwitches()
        {
            var inbox = Box("alice", 0);
            var screen = Inbox();
            Assert.Contains("=== MessagePage \"Inbox\"", screen);
            // Ten rows show because the first page holds ten, even though the box holds more.
            Assert.Equal(10, Rows(screen));
            Assert.Contains("row 1: " + inbox[0].Title + " ", screen);
            Assert.Contains("row 10: " + inbox[9].Title + " ", screen);
            // Unread rows are shaded apart from read ones (the row's background binds BackColor).
            var shown = MessagePageViewModel.Current.MessageList;
            Assert.Contains(shown, m => !m.IsRead);
            Assert.Contains(shown, m => m.IsRead);
            // For each shown row, its read state on the server must match whether its BackColor
            // equals that of the first read row, so all read rows share one color and every unread
            // row has another.
            Assert.All(shown, m => Assert.Equal(inbox.Single(x => x.MailID == m.MailID).IsRead, m.BackColor == shown.First(r => r.IsRead).BackColor));

            var sent = Box("alice", 1);
            screen = Run("tap Inbox", "tap Sent");
            Assert.Contains("=== MessagePage \"Sent\"", screen);
            Assert.Equal(10, Rows(screen));
            Assert.Contains("row 1: " + sent[0].Title + " ", screen);
            Assert.Contains("row 10: " + sent[9].Title + " ", screen);
        }

        [Fact]
        public void ScrollingToTheEndLoadsTheNextPageUntilTheLastOne()
        {
            var inbox = Box("alice", 0);
            // Twelve seeded mails make a full first page of ten and a short second page of two.
            Assert.Equal(12, inbox.Count);
            Inbox();
            var screen = Run("scroll");
            Assert.Equal(12, Rows(screen));
            Assert.Contains("row 11: " + inbox[10].Title + " ", screen);
            Assert.Contains("row 12: " + inbox[11].Title + " ", screen);
            // The second page is short: the next drag asks for nothing more.
            screen = Run("scroll");
            Assert.Equal(12, Rows(screen));
            // PageIndex stays at 1, the second page, because the short page ends loading.
            Assert.Equal(1, MessagePageViewModel.Current.PageIndex);
        }

        [Fact]
        public void OpeningAMessageShowsItAndMarksItRead()
        {
            var mail = Box("alice", 0)[0];
            Assert.False(mail.IsRead);
            Login("alice", "alice1");
            // The menu badge counts unread mails: 3 before the message is opened, and 2 after the
            // detail page marks one read.
            Assert.Contains("Message | 3", Run("menu"));
            var screen = Run("tap Message", "tap row 1");
            Assert.Contains("=== MessageDetailPage", screen);
            Assert.Contains("Title : " + mail.Title, screen);
            Assert.Contains("Body : " + mail.Body, screen);
            Assert.Contains("From : Bob Price", screen);
            Assert.Contains("Send Date : " + mail.SendDate.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture), screen);
            // mail is the server's own object, so the read flag set by opening the message is
            // visible here without a reload.
            Assert.True(mail.IsRead);
            Assert.Contains("Message | 2", Run("back", "menu"));
        }

        [Fact]
        public void DeletingFromTheListAfterConfirmAndFromTheDetailRemovesOnServer()
        {
            var inbox = Box("alice", 0);
            Inbox();
            var screen = Run("tap 3");
            Assert.Contains("=== popup NewConfirmPopup", screen);
            Run("tap No");
            // Declining the confirmation leaves the mail on the server.
            Assert.Contains(State.Mails, m => m.MailID == inbox[0].MailID);
            screen = Run("tap 3", "tap Yes");
            Assert.DoesNotContain(State.Mails, m => m.MailID == inbox[0].MailID);
            Assert.Contains("row 1: " + inbox[1].Title + " ", screen);
            // The list is loaded again from the first page, so the next page still comes in whole.
            screen = Run("scroll");
            // With 12 mails less the deleted one, the reload plus one scroll shows Math.Min(11,
            // 20) = 11 rows.
            Assert.Equal(Math.Min(inbox.Count - 1, 20), Rows(screen));
            // Row 11 now shows inbox[11] because every entry moved up one place after inbox[0] was
            // removed.
            Assert.Contains("row 11: " + inbox[11].Title + " ", screen);

            var sent = Box("alice", 1);
            // From the sent list the first row is opened and its delete control confirmed, and the
            // app returns to the sent list.
            screen = Run("tap Inbox", "tap Sent", "tap row 1", "tap 2", "tap Yes");
            Assert.DoesNotContain(State.Mails, m => m.MailID == sent[0].MailID);
            Assert.Contains("=== MessagePage \"Sent\"", screen);
            Assert.Contains("row 1: " + sent[1].Title + " ", screen);
        }

        [Fact]
        public void SendingDeliversToSentAndToTheRecipientsInbox()
        {
            Inbox();
            var screen = Run("tap New Message");
            Assert.Contains("=== AddNewMessage", screen);
            Assert.Contains("Bob Price", screen);
            // The recipient list offers other users but not the logged-in account.
            Assert.DoesNotContain("Alice Hughes", screen);
            screen = Run("type Title Gate code", "type Body The new code is 4711.", "tap boxview", "pick _date 2099-01-02", "tap 5", "tap Send");
            Assert.Contains("Message sent successfully", screen);
            screen = Run("tap OK", "tap Inbox", "tap Sent");
            Assert.Contains("row 1: Gate code | • | The new code is 4711. | 02-Jan-2099", screen);
            // The recipient gets its own unread copy in box 0, besides the sender's copy in the
            // sent box.
            Assert.Contains(State.Mails, m => m.OwnerID == Id("bob") && m.Box == 0 && m.Title == "Gate code" && !m.IsRead);

            Run("menu", "tap Logout", "type Username bob", "type Password bob123", "tap Login");
            screen = Run("menu", "tap Message", "tap row 1");
            Assert.Contains("Title : Gate code", screen);
            Assert.Contains("From : Alice Hughes", screen);
        }

        [Fact]
        public void SavingADraftStoresItOnTheServer()
        {
            Inbox();
            var screen = Run("tap New Message", "type Title Holiday plans", "tap 7", "tap Draft");
            Assert.Contains("Saved to Drafts successfully.", screen);
            // The draft stores the recipient picked with tap 7 as that user's ID in string form.
            Assert.Contains(State.Drafts, d => d.OwnerID == Id("alice") && d.Title == "Holiday plans" && d.To == Id("dave").ToString());
            Assert.Contains("=== MessagePage", Run("tap OK"));
        }

        [Fact]
        public void EmptyTitleOrBodyShowsItsMessageAndSendsNothing()
        {
            int count = State.Mails.Count;
            Inbox();
            Run("tap New Message", "tap 5");
            var screen = Run("type Body Some text", "tap Send");
            Assert.Contains("Please fill in all options.", screen);
            screen = Run("tap OK", "type Title A title", "type Body \"\"", "tap Send");
            Assert.Contains("Please fill in all options.", screen);
            // Neither refused send adds a mail, and after OK the compose page is still open.
            Assert.Equal(count, State.Mails.Count);
            Assert.Contains("=== AddNewMessage", Run("tap OK"));
        }
    }
}
