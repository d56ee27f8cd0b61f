#pragma warning disable 1591

namespace rentaLix.Droid {
   /// <summary>
   /// This is generated class holding all references to resources
   /// </summary>
   [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
   public partial class Resource {
   
      public partial class Color {
      
         static Color() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
         }
         
         private Color() {
         }
      }
   }
}
#pragma warning restore 1591
