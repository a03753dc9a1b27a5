/*
 * Shows a house-ad banner through one shared component. Create loads the prefab from Resources
 * once, reuses the live instance if there is one, hides it, and sets its id and position. Show and
 * LoadAd start a repeating poll that asks HouseAdMediator for data. When data comes back, the poll
 * sets the sprite and shows the view; when none comes back, it fires the failure event and hides
 * the view. Hide and Destroy stop the poll. Destroy also clears the shared instance, so the next
 * Create makes a new object. The opening and closed events fire only when the banner object
 * actually changes its active state.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Network;

namespace AdMediator
{
	public class AdMediatorBannerAd : MonoBehaviour
	{
		/// <summary>
		/// The one banner kept alive; Create hands this back instead of making a second object
		/// while it exists.
		/// </summary>
		private static AdMediatorBannerAd Instance;
		private static AdMediatorBannerAd adPrefab = null;
		private HouseAdData houseAdData;

		//Ad
		public string AdId { get; private set; }
		private AdPosition AdPosition;
		
		//Layout
		public RectTransformX rtX;
		public RectTransformY rtY;
		public Image bannerImage;
		public AspectRatioFitter aspectRatioFitter; 
		public Sprite testSprite;
		
		public event OnAdClicked OnAdClicked;
		public event OnAdClosed OnAdClosed;
		public event OnAdFailedToLoad OnAdFailedToLoad;
		public event OnAdLoaded OnAdLoaded;
		public event OnAdOpening OnAdOpening;

		/// <summary>
		/// The caller's wish to see the banner; a successful poll shows the view only while this is
		/// true.
		/// </summary>
		private bool visible = true;
		
		public static AdMediatorBannerAd Create(string adId, AdPosition adPosition)
		{
			if(adPrefab == null)
			{
				adPrefab = Resources.Load<AdMediatorBannerAd>("AdMediatorBannerAd");
			}
			
			AdMediatorBannerAd instance = Instance != null ? Instance : Instantiate<AdMediatorBannerAd>(adPrefab);
			Instance = instance;
			// On a reused instance that is showing, this fires OnAdClosed before the new id and
			// position take effect.
			instance.HideView();
			instance.AdId = adId;
			instance.AdPosition = adPosition;

			return instance;
		}

		/// <summary>
		/// Reads the object's real active state, which can be false while the visible field is
		/// true, for example before any fill arrives.
		/// </summary>
		public bool Visible { get { return rtY.gameObject.activeSelf; } }
		
		public Sprite Sprite
		{
			set
			{
				rtY.SetSize(value.rect.size);
				rtX.SetSize(value.rect.size);

				// Width over height of the sprite bounds, so a 320 by 50 sprite gives 6.4.
				aspectRatioFitter.aspectRatio = value.bounds.size.x / value.bounds.size.y;
				bannerImage.sprite = value;
			}
			get { return bannerImage.sprite; }
		}
		
		public void LoadAd()
		{
			StartLoad();	
		}

		public void StartLoad()
		{
			if (!IsInvoking("LoadProcess"))
			{
				// First poll after 1 second, then every 10 seconds; the IsInvoking check keeps
				// repeated Show or LoadAd calls from stacking several polls.
				InvokeRepeating("LoadProcess", 1, 10);	
			}
		}

		public void StopLoad()
		{
			if (IsInvoking("LoadProcess"))
			{
				CancelInvoke("LoadProcess");
			}
		}

		public void LoadProcess()
		{
			houseAdData = HouseAdMediator.Instance.RequestAd(AdId);
			if (houseAdData != null)
			{
				OnAdLoaded?.Invoke(this, houseAdData.adId);
				Sprite = houseAdData.Sprite;
				if (visible) ShowView();
			}
			else
			{
				OnAdFailedToLoad?.Invoke(this, AdId, "No fill");
				HideView();
			}
		}
		
		public void Destroy()
		{
			Instance = null;
			StopLoad();
			Destroy(this.gameObject);
		}

		protected void Start()
		{
			DontDestroyOnLoad(this.gameObject);
		}

		private void SetPosition(AdPosition position)
		{
			switch(position)
			{
				case AdPosition.Top:
					rtX.SetPosition(RectTransformX.Position.Center);
					rtY.SetPosition(RectTransformY.Position.Top);
					break;
				case AdPosition.TopLeft:
					rtX.SetPosition(RectTransformX.Position.Left);
					rtY.SetPosition(RectTransformY.Position.Top);
					break;
				case AdPosition.TopRight:
					rtX.SetPosition(RectTransformX.Position.Right);
					rtY.SetPosition(RectTransformY.Position.Top);
					break;
				
				case AdPosition.Bottom:
					rtX.SetPosition(RectTransformX.Position.Center);
					rtY.SetPosition(RectTransformY.Position.Bottom);
					break;
				case AdPosition.BottomLeft:
					rtX.SetPosition(RectTransformX.Position.Left);
					rtY.SetPosition(RectTransformY.Position.Bottom);
					break;
				case AdPosition.BottomRight:
					rtX.SetPosition(RectTransformX.Position.Right);
					rtY.SetPosition(RectTransformY.Position.Bottom);
					break;
				
				case AdPosition.Center:
					rtX.SetPosition(RectTransformX.Position.Center);
					rtY.SetPosition(RectTransformY.Position.Center);
					break;
			}
		}

		public void Show()
		{
			visible = true;
			StartLoad();
		}

		public void Hide()
		{
			visible = false;
			StopLoad();
			HideView();
		}

		private void ShowView()
		{
			// Position is applied again on every successful poll, so a changed AdPosition takes
			// effect at the next fill.
			SetPosition(AdPosition);
			
			if(!rtY.gameObject.activeSelf)
			{
				OnAdOpening?.Invoke(this, this.houseAdData != null ? this.houseAdData.adId : null);
				rtY.gameObject.SetActive(true);
			}
		}
		
		private void HideView()
		{
			if(rtY.gameObject.activeSelf)
			{
				OnAdClosed?.Invoke(this, this.houseAdData != null ? this.houseAdData.adId : null);
				rtY.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Opens the store page when the link has an app id, otherwise the developer page at its
		/// url, and then fires OnAdClicked.
		/// </summary>
		public void Clicked()
		{
			// house ad clicked
			if(!string.IsNullOrEmpty(houseAdData.adLink.AppId))
			{
				Mediator.OpenStore(houseAdData.adLink.AppId);
			}
			else
			{
				Mediator.OpenDeveloperPage(houseAdData.adLink.AppUrl);
			}

			if(this.OnAdClicked != null)
			{
				OnAdClicked(this, this.houseAdData != null ? this.houseAdData.adId : null);
			}
		}
	}
}
