/*
 * Shows or hides mediator content when its object starts, driven by a list of states set in the
 * inspector. Start schedules HideAd with no delay and ShowAd after ShowDelay seconds, once for
 * each matching state.
 */
using UnityEngine;

namespace AdMediator
{
	public class AdViewer : MonoBehaviour
	{
		public float ShowDelay;
		public AdState[] States;
		
		void Start()
		{
			if(States != null)
			{
				for(int indexAdStates = 0; indexAdStates < States.Length; indexAdStates++)
				{
					// Each scheduled call walks every state, so two Show states run ShowAd twice
					// and show each content twice.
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
		
		// Shows the content of every Show state.
		void ShowAd()
		{
			foreach(AdState state in States)
			{
				if(state.job == Job.Show) Mediator.Show(state.ContentName);
			}
		}

		// Hides the content of every Hide state.
		void HideAd()
		{
			foreach(AdState state in States)
			{
				if(state.job == Job.Hide) Mediator.Hide(state.ContentName);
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
