// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem, the pointer event data and RaycastResult. No UI is drawn, so nothing is ever under the pointer.
namespace UnityEngine.EventSystems
{
	/// <summary>Base of the UI components.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	/// <summary>Routes input to the UI; here it only answers that the pointer is over no UI.</summary>
	public class EventSystem : UIBehaviour
	{
		static EventSystem _current;

		/// <summary>The event system of the scene, created on first use if the scene has none.</summary>
		public static EventSystem current
		{
			get
			{
				if (_current == null)
					_current = Object.FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
				return _current;
			}
		}

		/// <summary>False: no UI is drawn, so the mouse is never over a UI object.</summary>
		public bool IsPointerOverGameObject() { return false; }

		/// <summary>False: no UI is drawn, so the touch pointerId is never over a UI object.</summary>
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}

	/// <summary>Data of a UI event.</summary>
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	/// <summary>Data of a pointer (mouse or touch) event.</summary>
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		/// <summary>Screen position of the pointer.</summary>
		public Vector2 position { get; set; }
	}

	/// <summary>A UI object hit by a raycast.</summary>
	public struct RaycastResult
	{
	}
}
