#pragma warning disable 1591

namespace NorvoVik.Droid {
	
	
	/// <summary>
	///  Wrapper for Android Application Resource
	/// </summary>
	public partial class Resource {
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public class Xml {
			// aapt resource value: 0x7F100000
			public const int image_share_filepaths = 2131755008;
			
			// aapt resource value: 0x7F100001
			public const int standalone_badge = 2131755009;
			
			// aapt resource value: 0x7F100002
			public const int standalone_badge_gravity_bottom_end = 2131755010;
			
			// aapt resource value: 0x7F100003
			public const int standalone_badge_gravity_bottom_start = 2131755011;
			
			// aapt resource value: 0x7F100004
			public const int standalone_badge_gravity_top_start = 2131755012;
			
			// aapt resource value: 0x7F100005
			public const int standalone_badge_offset = 2131755013;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
