/*
 * Places one UI element next to another. It takes objTarget's bounding box in screen pixels,
 * centres uiToMove on it, then slides uiToMove left so the two sit side by side. GetScreenRect
 * passes a null camera, so its pixel values match world positions only on a Screen Space Overlay
 * canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Hex;
using DalreLor.MyCiv;
using DalreLor.Shared.Utils;

namespace DalreLor.MyCiv
{
    public class Test3Dto2D : MonoBehaviour
    {
        public RectTransform objTarget;
        public GameObject uiToMove;

        public void UpdateUIMove()
        {               
            gameObject.SetActive(true);
           

            Rect objRect = GetScreenRect(objTarget);
            Vector2 position = new Vector2(objRect.x + objRect.width / 2, objRect.y + objRect.height/2);

            RectTransform rect = (RectTransform)uiToMove.transform;
            rect.position = position;

            // Shifting by half of each width puts uiToMove's right edge on objTarget's left edge,
            // assuming centred pivots, point anchors and unit scale. For example, a target 100
            // wide centred at x=500 and a uiToMove 200 wide leave uiToMove centred at 350, with
            // its right edge at 450.
            Vector2 pos = rect.anchoredPosition;
            pos.x -= rect.sizeDelta.x / 2f;
            pos.x -= objTarget.sizeDelta.x / 2f;            
            rect.anchoredPosition = pos;
        }

        public Rect GetScreenRect(RectTransform rectTransform)
        {
            Vector3[] objectCorners = new Vector3[4];
            rectTransform.GetWorldCorners(objectCorners);

            float minX = float.PositiveInfinity;
            float maxX = float.NegativeInfinity;
            float minY = float.PositiveInfinity;
            float maxY = float.NegativeInfinity;

            // Taking the minimum and maximum over all four corners gives an axis-aligned box, even
            // when the element is rotated.
            for (int i = 0; i < 4; ++i)
            {
                Vector3 screenCoord = RectTransformUtility.WorldToScreenPoint(null, objectCorners[i]);

                if (screenCoord.x < minX)
                {
                    minX = screenCoord.x;
                }

                if (screenCoord.x > maxX)
                {
                    maxX = screenCoord.x;
                }

                if (screenCoord.y < minY)
                {
                    minY = screenCoord.y;
                }

                if (screenCoord.y > maxY)
                {
                    maxY = screenCoord.y;
                }
            }

            var result = new Rect(minX, minY, maxX - minX, maxY - minY);

            return result;
        }
    }
}
