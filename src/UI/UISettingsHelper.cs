using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Boxit;
using DalreLor.MyCiv;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The in-game save panel: lists the saved games (local, or a DropBox folder), saves the game
    /// under a new name or over the selected file, and loads the selected file.
    /// </summary>
    public class UISettingsHelper : MonoBehaviour
    {
        public GameObject buttonSavedGamePrefab;
        public GameObject lstSavedGamesObject;
        public ToggleGroup toggleGroupSavedGames;
        public Button buttonLoadGame;
        public Button buttonSaveGame;
        public InputField inputNewName;
        public Text txtLog;
        public BoxitClient dropBoxClient;

        /// <summary>
        /// Lists the local saved games; nothing is selected.
        /// </summary>
        public void Init()
        {
            Global.LoadSavedGamesInfo();
            ClearList();
            foreach (SaveGameInfo info in Global.savedGames)
            {
                AddRow(info);
            }
            txtLog.text = Global.savedGames.Count > 0 ? string.Empty : Translate("Folder is empty");
        }

        /// <summary>
        /// Typing a new name allows saving under it.
        /// </summary>
        public void NewNameChanged(string value)
        {
            buttonSaveGame.interactable = value.Length > 0 || Global.savedGameSelected != null;
        }

        /// <summary>
        /// Saves under the typed name, else over the selected local or DropBox file, then lists the
        /// files again. A DropBox file is written to the temporary folder and sent to its path.
        /// </summary>
        public void SaveGame()
        {
            string fileName;
            string title;
            if (inputNewName.text.Length > 0)
            {
                title = inputNewName.text;
                fileName = Global.savedGameFolder + title + ".myciv";
            }
            else if (Global.savedGameSelected != null && Global.savedGameSelected.filePlace == FilePlaceEnum.Local)
            {
                title = Global.savedGameSelected.title;
                fileName = Global.savedGameSelected.fileName;
            }
            else if (Global.savedGameSelected != null && Global.savedGameSelected.filePlace == FilePlaceEnum.DropBox)
            {
                SaveGameInfo info = Global.savedGameSelected;
                string folder = info.path.Substring(0, info.path.LastIndexOf('/'));
                string written = HexWorld.instance.SaveGame(info.fileName, info.title, FilePlaceEnum.DropBox);
                dropBoxClient.UploadFile(default(ROOT), info.path, written, (id, metaData) =>
                    dropBoxClient.GetMetaData(default(ROOT), folder, (listId, folderData) =>
                    {
                        DropBoxFolder_Success(listId, folderData);
                        txtLog.text = Translate("Game saved") + " : " + info.title;
                    }, DropBox_Failure), DropBox_Failure);
                return;
            }
            else
            {
                return;
            }
            HexWorld.instance.SaveGame(fileName, title, FilePlaceEnum.Local);
            inputNewName.text = string.Empty;
            Init();
            txtLog.text = Translate("Game saved") + " : " + title;
        }

        /// <summary>
        /// Loads the selected file as the main menu does: a DropBox file is downloaded first; a file
        /// of a newer version is refused.
        /// </summary>
        public void LoadGame()
        {
            SaveGameInfo info = Global.savedGameSelected;
            if (info == null)
            {
                return;
            }
            if (info.filePlace == FilePlaceEnum.DropBox)
            {
                dropBoxClient.DownloadFile(default(ROOT), info.path, Global.savedGameTempDropBoxFolder + info.fileName, (id, file) => LoadFile(file), DropBox_Failure);
            }
            else if (info.filePlace == FilePlaceEnum.Local)
            {
                LoadFile(info.fileName);
            }
        }

        /// <summary>
        /// Lists the DropBox root, linking the account first if needed.
        /// </summary>
        public void OpenDropBox()
        {
            if (dropBoxClient.IsLinked)
            {
                OpenDropBoxFolder(new SaveGameInfo(string.Empty, string.Empty) { path = string.Empty });
            }
            else
            {
                txtLog.text = Translate("Linking ...");
                dropBoxClient.Link((id, token) => OpenDropBox(), DropBox_Failure);
            }
        }

        /// <summary>
        /// Lists a DropBox folder: its folders first, then its saved games.
        /// </summary>
        public void OpenDropBoxFolder(SaveGameInfo info)
        {
            Global.savedGameSelected = null;
            txtLog.text = Translate("Get Files ...");
            dropBoxClient.GetMetaData(default(ROOT), info.path, DropBoxFolder_Success, DropBox_Failure);
        }

        private void DropBoxFolder_Success(long requestId, MetaData metaData)
        {
            ClearList();
            txtLog.text = metaData.Path;
            metaData.Contents.Sort((m1, m2) => m2.Is_Dir.CompareTo(m1.Is_Dir));
            foreach (MetaData md in metaData.Contents)
            {
                string fileName = md.Path.Substring(md.Path.LastIndexOf('/') + 1);
                if (md.Is_Dir || fileName.ToLowerInvariant().EndsWith(".myciv"))
                {
                    SaveGameInfo info = new SaveGameInfo(fileName, fileName) { path = md.Path, filePlace = FilePlaceEnum.DropBox, isFolder = md.Is_Dir };
                    AddRow(info);
                }
            }
            if (lstSavedGamesObject.transform.childCount == 0)
            {
                txtLog.text = Translate("Folder is empty");
            }
        }

        private void DropBox_Failure(long requestId, string error)
        {
            txtLog.text = "DropBox : " + error;
            Global.WriteLog("DropBox Failure : " + error);
        }

        /// <summary>
        /// Leaves this game for the saved one: the World scene is loaded again from the file.
        /// </summary>
        private void LoadFile(string fileName)
        {
            StreamReader reader = new StreamReader(fileName, Encoding.UTF8);
            reader.ReadLine();
            float version = Convert.ToSingle(reader.ReadLine());
            reader.Close();
            if (version > Global.saveGameVersion)
            {
                txtLog.text = Translate("SavedGameNewer");
                return;
            }
            CameraHelper.instance.ReleaseEasyTouch();
            Global.ClearVariables();
            Global.LoadGameConfig();
            Global.savedGameToLoad = fileName;
            SceneManager.LoadScene("World");
        }

        private void AddRow(SaveGameInfo info)
        {
            GameObject button = Instantiate(buttonSavedGamePrefab);
            SaveGameInfoHelper helper = button.GetComponent<SaveGameInfoHelper>();
            helper.SetSavedGameInfo(info);
            helper.dropBoxClient = dropBoxClient;
            helper.txtFileSelected = txtLog;
            helper.uiSettings = this;
            if (!info.isFolder)
            {
                helper.toggle.group = toggleGroupSavedGames;
            }
            button.transform.SetParent(lstSavedGamesObject.transform, false);
        }

        /// <summary>
        /// Removes the rows; nothing stays selected, so load and save wait for a choice or a name.
        /// </summary>
        private void ClearList()
        {
            int count = lstSavedGamesObject.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                DestroyImmediate(lstSavedGamesObject.transform.GetChild(0).gameObject);
            }
            Global.savedGameSelected = null;
            buttonLoadGame.interactable = false;
            buttonSaveGame.interactable = inputNewName.text.Length > 0;
        }

        private string Translate(string key)
        {
            return HexWorld.instance.translationManager.GetTranslation(key) ?? key;
        }
    }
}
