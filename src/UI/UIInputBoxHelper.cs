/*
 * Drives a modal prompt that shows one message, an optional text field and a fixed set of answer
 * buttons. Show copies the message into the text and its shadow and stores the caller's game
 * state. It resets and shows the input field when asked, and places and activates the buttons for
 * the chosen type at fixed anchored positions. CloseInputBox hides every button and the field,
 * writes the stored state back to Global.gameState and deactivates the box. Show must therefore
 * run before CloseInputBox, or the stored state is whatever was held before.
 */
using DalreLor.MyCiv;
using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    public class UIInputBoxHelper : MonoBehaviour
    {
        public Text txtMessage;
        public Text txtMessageShadow;
        public InputField inputField;
        public Button btnOk;
        public Button btnCancel;
        public Button btnYes;
        public Button btnNo;
        /// <summary>
        /// Game state captured by Show and written back to Global.gameState by CloseInputBox, so
        /// closing the box resumes whatever state was active when it opened.
        /// </summary>
        public Global.GameStateEnum oldGameState;

        /// <summary>
        /// Chooses which buttons Show positions and activates; Ok shows one button, OkCancel and
        /// YesNo two, YesNoCancel three.
        /// </summary>
        public enum InputBoxTypeEnum
        {
            YesNo,
            YesNoCancel,
            OkCancel,
            Ok
        }

        public void Show(string message, bool withInputField, InputBoxTypeEnum type, string inputFieldPlaceHolder, Global.GameStateEnum currentState)
        {
            txtMessage.text = txtMessageShadow.text = message;
            oldGameState = currentState;

            if (withInputField)
            {
                // The field is cleared every time it is shown, so no text from an earlier prompt
                // stays in it.
                inputField.placeholder.GetComponent<Text>().text = inputFieldPlaceHolder;
                inputField.text = string.Empty;
                inputField.gameObject.SetActive(true);
            }

            // One point is reused for every button: y stays at 62 and only x changes between
            // buttons. The Vector3 literals convert implicitly to Vector2, dropping z.
            Vector2 point;
            switch (type)
            {
                // For example, OkCancel puts Ok at (260, 62) and Cancel at (400, 62); a lone Ok
                // sits at (338, 62).
                case InputBoxTypeEnum.OkCancel:
                    point = new Vector3(260, 62);
                    btnOk.gameObject.GetComponent<RectTransform>().anchoredPosition = point;
                    point.x = 400;
                    btnCancel.gameObject.GetComponent<RectTransform>().anchoredPosition = point;
                    btnOk.gameObject.SetActive(true);
                    btnCancel.gameObject.SetActive(true);
                    break;
                case InputBoxTypeEnum.YesNo:
                    point = new Vector3(220, 62);
                    btnYes.gameObject.GetComponent<RectTransform>().anchoredPosition = point;
                    point.x = 460;
                    btnNo.gameObject.GetComponent<RectTransform>().anchoredPosition = point;
                    btnYes.gameObject.SetActive(true);
                    btnNo.gameObject.SetActive(true);
                    break;
                case InputBoxTypeEnum.YesNoCancel:
                    point = new Vector3(180, 62);
                    btnYes.gameObject.GetComponent<RectTransform>().anchoredPosition = point;
                    point.x = 380;
                    btnNo.gameObject.GetComponent<RectTransform>().anchoredPosition = point;
                    point.x = 550;
                    btnCancel.gameObject.GetComponent<RectTransform>().anchoredPosition = point;
                    btnYes.gameObject.SetActive(true);
                    btnNo.gameObject.SetActive(true);
                    btnCancel.gameObject.SetActive(true);
                    break;
                case InputBoxTypeEnum.Ok:
                    point = new Vector2(338, 62);
                    btnOk.gameObject.GetComponent<RectTransform>().anchoredPosition = point;
                    btnOk.gameObject.SetActive(true);
                    break;
                // Any other value leaves every button as it was, so only buttons already active
                // stay visible.
                default:
                    break;
            }

        }

        /// <summary>
        /// Deactivates all four buttons and the input field, so buttons switched on by one Show
        /// don't show up in the next prompt.
        /// </summary>
        public void HideButtons()
        {
            btnOk.gameObject.SetActive(false);
            btnYes.gameObject.SetActive(false);
            btnNo.gameObject.SetActive(false);
            btnCancel.gameObject.SetActive(false);
            inputField.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the controls before restoring the saved game state and deactivating the box
        /// itself.
        /// </summary>
        public void CloseInputBox()
        {
            HideButtons();
            Global.gameState = oldGameState;
            this.gameObject.SetActive(false);
        }
    }
}
