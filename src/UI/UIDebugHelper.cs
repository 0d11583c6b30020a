/*
 * Appends a message to a debug text and drops the text's first line once a line break exists. For
 * single-line messages this keeps the last two.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    public class UIDebugHelper : MonoBehaviour
    {
        public Text txtDebug;
        public void SetMessage(string message)
        {
            // Only the first "\r\n" is looked for, and it marks the end of the oldest line.
            int position = txtDebug.text.IndexOf("\r\n");
            if (position == -1)
            {
                if (txtDebug.text == string.Empty)
                {
                    txtDebug.text = message;
                }
                else
                {
                    txtDebug.text += "\r\n";
                    txtDebug.text += message;
                }
            }
            else
            {
                // Cuts everything up to and including the first "\r\n" (position plus its 2
                // characters). For example, "a\r\nb" with message "c" becomes "b\r\nc".
                txtDebug.text = txtDebug.text.Substring(position + 2) + "\r\n";
                txtDebug.text += message;
            }
        }
    }
}
