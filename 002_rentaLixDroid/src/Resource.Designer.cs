#pragma warning disable 1591

namespace rentaLix.Droid {

  // Aapt-generated file.
   /// <summary>
   /// This is generated class holding all references to resources
	///  Helper classes that exposes the resources and assets to your app as constant integers.
   /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
  public partial class Resource {
    static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Boolean {
			
			// aapt resource value: 0x7f040000
			public const int abc_action_bar_embed_tabs = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int abc_config_actionMenuItemAllCaps = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int config_materialPreferenceIconSpaceReserved = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int is_tablet = 2130968579;
			
			// aapt resource value: 0x7f040004
			public const int mtrl_btn_textappearance_all_caps = 2130968580;
			
			static Boolean() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean() {
			}
		}
      public partial class Color {
      
         static Color() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
         }
         
         private Color() {
         }
      }
        public partial class Style {
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Style() {
            }
        }
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			
			// aapt resource value: 0x7f130000
			public const int file_paths = 2131951616;
			
			// aapt resource value: 0x7f130001
			public const int image_share_filepaths = 2131951617;
			
			// aapt resource value: 0x7f130002
			public const int xamarin_essentials_fileprovider_file_paths = 2131951618;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f080000
			public const int logo_white = 2131230720;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Raw {
			
			// aapt resource value: 0x7f0701bb
			public const int location_sound = 2131165627;
			
			// aapt resource value: 0x7f0701bf
			public const int sms_sound = 2131165631;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f120000
			public const int app_name = 2131886080;
			
			// aapt resource value: 0x7f120001
			public const int sms_name = 2131886081;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
    }
}
#pragma warning restore 1591