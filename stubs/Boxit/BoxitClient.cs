// Stands in for the Boxit Dropbox client: a local folder plays the part of the Dropbox account.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Boxit
{
	/// <summary>
	/// The account root a path is relative to.
	/// </summary>
	public enum ROOT
	{
		Dropbox,
		Sandbox
	}

	/// <summary>
	/// A file or folder of the account. Paths start with "/" and use "/" between names.
	/// </summary>
	public class MetaData
	{
		public string Path;
		public bool Is_Dir;
		/// <summary>The entries of a folder; empty for a file.</summary>
		public List<MetaData> Contents = new List<MetaData>();
	}

	/// <summary>
	/// The access token a successful link gives.
	/// </summary>
	public class oAuthToken
	{
		public string Token;
	}

	/// <summary>
	/// Client of the account. Each request returns its id at once and answers through its success
	/// or failure callback on the next frame, as a network answer would.
	/// </summary>
	public class BoxitClient : MonoBehaviour
	{
		/// <summary>The local folder that holds the account; null means persistentDataPath/DropBox.</summary>
		public static string accountFolder;

		private long _lastRequestId;
		private readonly List<Action> _answers = new List<Action>();

		public bool IsLinked { get; private set; }

		private string Root
		{
			get
			{
				string root = accountFolder ?? System.IO.Path.Combine(Application.persistentDataPath, "DropBox");
				Directory.CreateDirectory(root);
				return root;
			}
		}

		/// <summary>
		/// Links the account; this stand-in signs in at once.
		/// </summary>
		public long Link(Action<long, oAuthToken> success, Action<long, string> failure)
		{
			long id = ++_lastRequestId;
			IsLinked = true;
			_answers.Add(() => success(id, new oAuthToken { Token = "local" }));
			return id;
		}

		/// <summary>
		/// Describes the file or folder at path ("" is the root), listing at most fileLimit entries of a folder.
		/// </summary>
		public long GetMetaData(ROOT root, string path, Action<long, MetaData> success, Action<long, string> failure, int fileLimit = 1000)
		{
			long id = ++_lastRequestId;
			string local = LocalPath(path);
			if (!File.Exists(local) && !Directory.Exists(local))
			{
				return NotFound(id, path, failure);
			}
			MetaData meta = Describe(local);
			if (meta.Is_Dir)
			{
				foreach (string entry in Directory.GetFileSystemEntries(local))
				{
					if (meta.Contents.Count == fileLimit)
					{
						break;
					}
					meta.Contents.Add(Describe(entry));
				}
			}
			_answers.Add(() => success(id, meta));
			return id;
		}

		/// <summary>
		/// Copies the file at remotePath to localPath and answers with localPath.
		/// </summary>
		public long DownloadFile(ROOT root, string remotePath, string localPath, Action<long, string> success, Action<long, string> failure)
		{
			long id = ++_lastRequestId;
			string local = LocalPath(remotePath);
			if (!File.Exists(local))
			{
				_answers.Add(() => failure(id, "File not found : " + remotePath));
				return id;
			}
			string folder = System.IO.Path.GetDirectoryName(localPath);
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			File.Copy(local, localPath, true);
			_answers.Add(() => success(id, localPath));
			return id;
		}

		/// <summary>
		/// Copies the file at localPath to remotePath, whose folder must exist, and answers with what was written.
		/// </summary>
		public long UploadFile(ROOT root, string remotePath, string localPath, Action<long, MetaData> success, Action<long, string> failure)
		{
			long id = ++_lastRequestId;
			string local = LocalPath(remotePath);
			if (!Directory.Exists(System.IO.Path.GetDirectoryName(local)))
			{
				return NotFound(id, remotePath, failure);
			}
			File.Copy(localPath, local, true);
			_answers.Add(() => success(id, Describe(local)));
			return id;
		}

		/// <summary>
		/// Removes the file or folder at path and answers with what was removed.
		/// </summary>
		public long Delete(ROOT root, string path, Action<long, MetaData> success, Action<long, string> failure)
		{
			long id = ++_lastRequestId;
			string local = LocalPath(path);
			if (!File.Exists(local) && !Directory.Exists(local))
			{
				return NotFound(id, path, failure);
			}
			MetaData meta = Describe(local);
			if (meta.Is_Dir)
			{
				Directory.Delete(local, true);
			}
			else
			{
				File.Delete(local);
			}
			_answers.Add(() => success(id, meta));
			return id;
		}

		void Update()
		{
			Action[] answers = _answers.ToArray();
			_answers.Clear();
			for (int i = 0; i < answers.Length; i++)
			{
				answers[i]();
			}
		}

		/// <summary>Answers the request's failure on the next frame: nothing at that path.</summary>
		private long NotFound(long id, string path, Action<long, string> failure)
		{
			_answers.Add(() => failure(id, "Path not found : " + path));
			return id;
		}

		private string LocalPath(string path)
		{
			return System.IO.Path.Combine(Root, (path ?? string.Empty).TrimStart('/'));
		}

		private MetaData Describe(string local)
		{
			string relative = System.IO.Path.GetRelativePath(Root, local).Replace('\\', '/');
			return new MetaData
			{
				Path = relative == "." ? "/" : "/" + relative,
				Is_Dir = Directory.Exists(local)
			};
		}
	}
}
