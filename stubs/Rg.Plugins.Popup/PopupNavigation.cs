// Stands in for Rg.Plugins.Popup's PopupNavigation (written from rentaLix's calls): a stack of
// popups shown above the app's pages. Work is done on the UI thread (some callers push from a
// worker thread). The phone reads Stack and taps the background or presses back through the
// internal members.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();

        // Bottom first.
        internal IReadOnlyList<PopupPage> Stack => _stack;

        public Task PushAsync(PopupPage page, bool animate = true) => Device.InvokeOnMainThreadAsync(() =>
        {
            _stack.Add(page);
            page.Parent = Application.Current;
            page.SendAppearing();
        });

        public Task PopAsync(bool animate = true) => Device.InvokeOnMainThreadAsync(() =>
        {
            if (_stack.Count > 0)
                Remove(_stack[_stack.Count - 1]);
        });

        public Task PopAllAsync(bool animate = true) => Device.InvokeOnMainThreadAsync(() =>
        {
            while (_stack.Count > 0)
                Remove(_stack[_stack.Count - 1]);
        });

        void Remove(PopupPage page)
        {
            _stack.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
        }

        // The app was closed: its popups went with it (the phone starts the next run without them).
        internal void Clear() => _stack.Clear();

        // The user taps outside the top popup.
        internal Task BackgroundClicked()
        {
            if (_stack.Count > 0 && _stack[_stack.Count - 1].SendBackgroundClick())
                return PopAsync();
            return Task.CompletedTask;
        }

        // The phone's back button while a popup is shown: the top popup closes unless it handles it.
        internal Task BackPressed()
        {
            if (_stack.Count > 0 && !_stack[_stack.Count - 1].SendBackButtonPressed())
                return PopAsync();
            return Task.CompletedTask;
        }
    }
}
