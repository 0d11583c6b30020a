/*
 * Positions and fills a tooltip panel with a hex's terrain, food, production and optional resource
 * icon. Start must run first: it caches the first child as the panel, the RectTransforms, the
 * named text and image children and the panel's starting position. DisplayAt clamps the point,
 * writes the values, sizes the panel and shows it, and Hide deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace DalreLor.Shared.Hex
{
	public class HexTooltipHelper : MonoBehaviour
	{
		RectTransform _rectTransform;
		Text _txtTerrain, _txtFood, _txtProduction;

		Image _imgResource;
		GameObject _panel;

		Vector3 _vec3Position;
		RectTransform _currentRectTransform;

	    void Start()
		{
			_panel = transform.GetChild(0).gameObject;
			_currentRectTransform = GetComponent<RectTransform>();
			_rectTransform = _panel.GetComponent<RectTransform>();
			int countChildren = _panel.transform.childCount;
			GameObject children;
			for(int i=0; i<countChildren; i++)
			{
				children = _panel.transform.GetChild(i).gameObject;
				// Children with any other name are skipped, and a name that is not found leaves
				// its field unset.
				switch(children.name)
				{
					case "txtTerrain":
						_txtTerrain = children.GetComponent<Text>();
						break;
					case "txtFood":
						_txtFood = children.GetComponent<Text>();
						break;
					case "txtProduction":
						_txtProduction = children.GetComponent<Text>();
						break;
					case "imgResource":
						_imgResource = children.GetComponent<Image>();
						break;
				}
			}
			_vec3Position = _rectTransform.position;
		}

		public void DisplayAt(float x, float y, string terrain, int food, int production, Sprite resourceIcon)
		{
			// Determine if tooltip needs to be offset
			float tooltipWidth = (_rectTransform.rect.width * _currentRectTransform.localScale.x);
			float tooltipHeight = (_rectTransform.rect.height * _currentRectTransform.localScale.y);
			// The scaled width and height come from the panel's rect times this object's scale, so
			// 200 at scale 1.5 is 300, and x = 1800 on a 1920-wide screen becomes 1620.
			if(x + tooltipWidth > Screen.width)
			{
				x = Screen.width - tooltipWidth;
			}
			if(y - tooltipHeight < 0)
			{
				y = tooltipHeight;
			}


			_vec3Position.x = x;
			_vec3Position.y = y;
			_rectTransform.position = _vec3Position;

			_txtTerrain.text = terrain;
			_txtFood.text = Convert.ToString(food);
			_txtProduction.text = Convert.ToString(production);

			// Without an icon the panel is 98 high and the image is hidden, and with one it is 130
			// high.
			if (resourceIcon == null)
			{
				_rectTransform.sizeDelta = new Vector2(200, 98);
				_imgResource.gameObject.SetActive(false);
			}
			else 
			{
				_rectTransform.sizeDelta = new Vector2(200, 130);
				_imgResource.sprite = resourceIcon;
				_imgResource.gameObject.SetActive(true);
			}

			_panel.SetActive(true);
		}

		public void Hide()
		{
			_panel.SetActive(false);
		}
	}
}
