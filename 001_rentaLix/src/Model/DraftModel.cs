/*
 * Holds a saved mail draft; SendDate and AppearOn are nullable, and SendBy is an int while SendTo
 * is a string.
 */
using System;

namespace rentaLix.Model
{
    public class DraftModel
    {
        public int DraftMailID { get; set; }
        
        public string Title { get; set; }

        public string Body { get; set; }

        public Nullable<DateTime> SendDate { get; set; }

        public Nullable<Int16> AppearOn { get; set; }

        public int SendBy { get; set; }

        public string SendTo { get; set; }
    }
}
