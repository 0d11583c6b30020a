/*
 * Drives one entry in a save list: SetSavedGameInfo binds a SaveGameInfo and picks the folder or
 * file visuals, and Select reacts to the entry's toggle. Selecting a DropBox folder asks whichever
 * menu is assigned to open it. Selecting a file enables that menu's load controls and records the
 * entry as the global selection. When both menu references are set, the main menu takes priority
 * over the settings helper.
 */
using UnityEngine;
using UnityEngine.UI;
using DalreLor.MyCiv;
using DalreLor.Shared.UI;
using Boxit;

namespace DalreLor.Shared.Game
{
    public class SaveGameInfoHelper : MonoBehaviour
    {
        public SaveGameInfo gameInfo;

        public Image imgToggle;
        public GameObject backgroundToggleObject;
        public Sprite folderSprite;
        public Sprite fileSprite;

        public Text txtFileName;
        public Text txtFileSelected;

        public Toggle toggle;

        public UIMainMenu mainMenu;
        public UISettingsHelper uiSettings;

        public BoxitClient dropBoxClient;

        /// <summary>
        /// Folders hide the toggle background object and use the folder sprite, while files only
        /// switch to the file sprite.
        /// </summary>
        public void SetSavedGameInfo(SaveGameInfo sgi)
        {
            this.gameInfo = sgi;
            if (sgi.isFolder)
            {
                this.backgroundToggleObject.SetActive(false);
                this.imgToggle.sprite = this.folderSprite;
            }
            else
            {
                this.imgToggle.sprite = this.fileSprite;
            }
            this.txtFileName.text = sgi.title;
        }

        
        public void Select()
        {
            // Nothing happens when the toggle is off, so deselecting an entry leaves the previous
            // global selection in place.
            if (this.toggle.isOn)
            {
                if (this.gameInfo.isFolder)
                {
                    if (this.gameInfo.filePlace == FilePlaceEnum.DropBox)
                    {
                        if (this.mainMenu != null)
                        {
                            this.mainMenu.OpenDropBoxFolder(this.gameInfo);

                        }
                        else if (this.uiSettings != null)
                        {
                            this.uiSettings.OpenDropBoxFolder(this.gameInfo);
                        }
                    }
                    else if (this.gameInfo.filePlace == FilePlaceEnum.OneDrive)
                    {
                    }
                }
                else
                {
                    // Only the main menu updates the selected-file label. The settings menu
                    // instead clears its new-name input and shows the title in its log text.
                    if (this.mainMenu != null)
                    {
                        //Enable load button in main menu
                        this.mainMenu.buttonLoadGame.interactable = true;
                        this.txtFileSelected.text = this.gameInfo.title;
                        this.mainMenu.savedGameSelected = this.gameInfo;
                        Global.savedGameSelected = this.gameInfo;
                    }
                    else if (this.uiSettings != null)
                    {
                        //Enable load button in menu settings
                        this.uiSettings.buttonLoadGame.interactable = true;
                        // The settings menu enables the save button as well as load when a file is
                        // picked.
                        this.uiSettings.buttonSaveGame.interactable = true;
                        Global.savedGameSelected = this.gameInfo;
                        this.uiSettings.inputNewName.text = string.Empty;
                        this.uiSettings.txtLog.text = this.gameInfo.title;
                    }
                }
            }
            
        }
    }

}
