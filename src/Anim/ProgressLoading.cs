using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.Anim
{
	/// <summary>
	/// Loading bar shown while a world is generated or loaded; it tells its listeners once the
	/// bar is full.
	/// </summary>
	public class ProgressLoading : MonoBehaviour
	{
		public delegate void ProgressCompletedEvent(object sender);

		/// <summary>
		/// Raised once, when percent first reaches 100.
		/// </summary>
		public event ProgressCompletedEvent ProgressCompleted;

		public float percent;

		public Slider sliderProgress;

		public Text txtPercent;

		public Text txtMessage;

		private bool _completed;

		/// <summary>
		/// Shows the bar at a percent with a message.
		/// </summary>
		public void Show(float value, string message)
		{
			gameObject.SetActive(true);
			SetPercent(value, message);
		}

		public void SetPercent(float value)
		{
			SetPercent(value, null);
		}

		/// <summary>
		/// Moves the bar (0..100); a null message keeps the current one. At 100 the bar hides and
		/// ProgressCompleted is raised, once.
		/// </summary>
		public void SetPercent(float value, string message)
		{
			percent = Mathf.Clamp(value, 0, 100);
			sliderProgress.value = percent / 100f;
			txtPercent.text = Mathf.FloorToInt(percent) + "%";
			if (message != null)
			{
				txtMessage.text = message;
			}
			if (percent >= 100 && !_completed)
			{
				_completed = true;
				gameObject.SetActive(false);
				if (ProgressCompleted != null)
				{
					ProgressCompleted(this);
				}
			}
		}
	}
}
