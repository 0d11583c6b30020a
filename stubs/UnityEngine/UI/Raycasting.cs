// Stand-in for Unity UI's GraphicRaycaster and RectTransformUtility; no UI is drawn, so raycasts hit nothing and screen space is the canvas space.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>Finds the UI graphics under a pointer.</summary>
	public class GraphicRaycaster : UIBehaviour
	{
		/// <summary>Adds the graphics under the pointer to resultAppendList: none, as nothing is drawn.</summary>
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
		}
	}
}

namespace UnityEngine
{
	/// <summary>Conversions between screen points and RectTransforms (screen-space overlay canvas when no camera is given).</summary>
	public static class RectTransformUtility
	{
		/// <summary>Screen point of a world point: through cam, or the point itself for an overlay canvas (null cam).</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}

		/// <summary>The screen point in rect's local space (overlay canvas: screen space is world space).</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			return true;
		}
	}
}
