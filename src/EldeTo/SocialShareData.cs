/*
 * Asset holding the text, picture and link for social sharing; each read of Data loads
 * "GCSocialShare" from Resources, or null if absent.
 */
using UnityEngine;

namespace EldeTo
{
	public class SocialShareData : ScriptableObject {
		public string AppId;
		public string title = string.Empty;
		public string description = string.Empty;
		public string caption = string.Empty;
		public string picture = string.Empty;
		public string link = string.Empty;
		
		public static SocialShareData Data {
			get {
				return Resources.Load<SocialShareData>("GCSocialShare");
			}
		}
	}
}
