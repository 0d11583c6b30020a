/*
 * Serializable record for one saved game or folder entry: file name, title, path and storage
 * place.
 */
namespace DalreLor.Shared.Game
{
    [System.Serializable]
    public class SaveGameInfo
    {
        public string fileName;
        public string title;
        public bool isFolder;
        public string path;
        public FilePlaceEnum filePlace;

        /// <summary>
        /// Sets only the name and title, so isFolder stays false and path stays null until they are
        /// assigned.
        /// </summary>
        public SaveGameInfo(string fileName, string title)
        {
            this.fileName = fileName;
            this.title = title;
        }
            
    }

}
