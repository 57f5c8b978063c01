#pragma warning disable 1591

namespace BELLERA.BRIRITRO.TaskFlow.Droid {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }

        public partial class Drawable {
            public const int Icon = 0x7f020000;
            public const int ic_launcher = 0x7f020001;
            public const int ic_notification = 0x7f020002;
            public const int ic_round_launcher = 0x7f020003;

            private Drawable() {
            }
        }

        public partial class Layout {
            public const int toolbar = 0x7f030000;

            private Layout() {
            }
        }

        public partial class Style {
            public const int MyTheme = 0x7f040000;

            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Style() {
            }
        }

        public partial class Xml {
            public const int remote_defaults = 0x7f050000;

            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
