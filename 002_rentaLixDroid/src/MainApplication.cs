using Android.App;
using Android.Runtime;
using System;


namespace rentaLix.Droid
{
    // You can specify additional application information in this attribute
    [Application]
    public class MainApplication : Application
    {
        /// <summary>
        /// This constructor signature is required for the runtime to create the managed Application
        /// from its Java peer.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          : base(handle, transer)
        {
        }

        /// <summary>
        /// Kept as an override point for app-wide startup; it currently adds nothing.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
        }
    }
}
