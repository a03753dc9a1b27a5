using UnityEngine;

namespace AdMediator
{
	public class AdViewer : MonoBehaviour
	{
		public float ShowDelay;
		public AdState[] States;
		
		/// <summary>
		/// Each state schedules its own call, so two Show states fire ShowAd twice after ShowDelay.
		/// Hide runs on the next invoke pass, not immediately.
		/// </summary>
		void Start()
		{
			if(States != null)
			{
				for(int indexAdStates = 0; indexAdStates < States.Length; indexAdStates++)
				{
					switch(States[indexAdStates].job)
					{
						case Job.Hide:
							Invoke("HideAd", 0);
							break;
						case Job.Show:
							Invoke("ShowAd", ShowDelay);
							break;
					}
				}
			}
		}
		
		[System.Serializable]
		public class AdState
		{
			public Job job;
			public string ContentName = string.Empty;
		}
		
		[System.Serializable]
		public enum Job
		{
			Show,
			Hide
		}
	}
}
