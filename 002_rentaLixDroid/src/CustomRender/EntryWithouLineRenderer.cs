/*
 * Registers a renderer for EntryWithoutUnderLine that makes the native EditText's background
 * transparent once the control exists, so the Android underline is not drawn.
 */
using rentaLix.Droid.CustomRender;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EditText = Android.Widget.EditText;

[assembly: ExportRenderer(typeof(rentaLix.EntryWithoutUnderLine), typeof(EntryWithouLineRenderer))]
namespace rentaLix.Droid.CustomRender
{
    /// <summary>
    /// Renders EntryWithoutUnderLine as a native EditText without its underline.
    /// </summary>
    public class EntryWithouLineRenderer : EntryRenderer
    {

        public EntryWithouLineRenderer(Android.Content.Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Control stays null until base handling has created the native view, so the
            // background can only be changed after that.
            if (Control != null)
            {
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }
    }
}
