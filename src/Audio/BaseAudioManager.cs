/*
 * Imports audio into a library folder and a keyed container, naming each stored file after the MD5
 * hash of its content. Import checks the source and hashes it asynchronously. Non-ogg input goes
 * through the audio converter, then ImportOgg copies the ogg to RootPath as <uid>.ogg unless the
 * container already holds that uid. Subclasses supply RootPath and decide through AddFile which
 * description is kept. Add and Remove update the container and then tell every registered
 * listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.Models.Audio;
using TelneMex.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.Audio
{
	using Uri = System.Uri;

	public abstract class BaseAudioManager : IAudioManager
	{

		/// <summary>
		/// Listeners are called in registration order, a listener added twice is called twice, and
		/// null entries are skipped by the ?. calls.
		/// </summary>
		private readonly List<IAudioManagerListener> _listeners = new List<IAudioManagerListener>();

		[NotNull]
		protected IContainer Container { get; private set; }

		private List<IAudioManagerListener> Listeners
		{
			get
			{
				return _listeners;
			}
		}

		protected abstract string RootPath { get; }

		protected BaseAudioManager([NotNull] IContainer container)
		{
			Container = container;
		}

		/// <summary>
		/// operationResult receives either a description or an exception. Non-ogg sources are first
		/// converted to converted_&lt;uid&gt;.ogg in the temp folder, so overlapping conversions of
		/// different files write different files.
		/// </summary>
		public void Import(Uri uri, Action<AudioFileDescription, Exception> operationResult, string name = null)
		{
			var path = WWW.UnEscapeURL(uri.AbsolutePath);
			// Only file URIs are checked for existence; other URIs go straight to hashing, where a
			// null uid is reported back with its error.
			if (uri.IsFile && !System.IO.File.Exists(path))
			{
				operationResult(null, new System.IO.FileNotFoundException("Incorrect file path", uri.AbsolutePath));
				return;
			}

			if (name == null)
			{
				name = System.IO.Path.GetFileNameWithoutExtension(path);
			}
			var rootPath = this.RootPath;
			if (!System.IO.Directory.Exists(rootPath))
			{
				System.IO.Directory.CreateDirectory(rootPath);
			}

			// The hash becomes the uid, so two identical sources map to the same stored file and
			// description.
			FileLoader.ComputeMd5Hash(uri, (uid, error) =>
			{
				if (uid == null)
				{
					operationResult(null, error);
				}
				else if (path.Contains(".ogg"))
				{
					ImportOgg(uid, uri, operationResult, name);
				}
				else
				{
					var convertedUri = new Uri(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "converted_" + uid + ".ogg"));
					AudioConverter.Instance.Convert(path, WWW.UnEscapeURL(convertedUri.AbsolutePath),
						(result, value) =>
						{
							if (result)
							{
								ImportOgg(uid, convertedUri, operationResult, name);
							}
							else
							{
								operationResult(null, new ApplicationException(value));
							}
						});
				}
			});
		}

		private void ImportOgg(string uid, Uri uri, Action<AudioFileDescription, Exception> operationResult, string name = null)
		{
			var path = WWW.UnEscapeURL(uri.AbsolutePath);
			// The checks repeat here because after conversion the path is the temp file, not the
			// one Import checked.
			if (!path.Contains(".ogg"))
			{
				operationResult(null, new System.IO.IOException("Only ogg files can be imported"));
				return;
			}
			if (uri.IsFile && !System.IO.File.Exists(path))
			{
				operationResult(null, new System.IO.FileNotFoundException("Incorrect file path", uri.AbsolutePath));
				return;
			}

			if (name == null)
			{
				name = System.IO.Path.GetFileNameWithoutExtension(path);
			}
			var rootPath = this.RootPath;
			if (!System.IO.Directory.Exists(rootPath))
			{
				System.IO.Directory.CreateDirectory(rootPath);
			}
			var audio = GetAudioDescription(uid);
			// A known uid means the content is already stored, so the copy is skipped; the
			// overwrite flag lets a leftover <uid>.ogg with no container entry be replaced.
			if (audio == null)
			{
				string newPath = System.IO.Path.Combine(rootPath, uid + ".ogg");
				System.IO.File.Copy(path, newPath, true);
			}

			// AddFile receives null for new content or else the existing description, and its
			// return value is what the caller gets.
			audio = AddFile(audio, uid, name);
			operationResult(audio, null);
		}

		protected abstract AudioFileDescription AddFile([CanBeNull]AudioFileDescription result, string uid, string name);

		[PublicAPI]
		public AudioFileDescription GetAudioDescription(string uid)
		{
			if (!Container.Contains<AudioFileDescription>(uid))
			{
				return null;
			}
			return Container.Get<AudioFileDescription>(uid);
		}

		public string GetPath(AudioFileDescription desc)
		{
			return System.IO.Path.Combine(RootPath, desc.UniqueIdentifier + ".ogg");
		}

		[PublicAPI]
		public virtual void Add(AudioFileDescription item)
		{
			Container.Put(item, item.UniqueIdentifier);
			Listeners.ForEach(listener => listener?.DidAdd(this, item));
		}

		[PublicAPI]
		public virtual void Remove(AudioFileDescription item)
		{
			Container.Remove<AudioFileDescription>(item.UniqueIdentifier);
			string path = this.GetPath(item);
			if (System.IO.File.Exists(path))
			{
				System.IO.File.Delete(path);
			}
			
			Listeners.ForEach(listener => listener?.DidRemove(this, item));
		}

		[PublicAPI]
		public IEnumerable<AudioFileDescription> GetAllDescriptions()
		{
			// Query yields ids and each one is fetched with Get; the Select is deferred, so the
			// Gets run again on each enumeration.
			return Container.Query<AudioFileDescription>().Select(id =>
			{
				return Container.Get<AudioFileDescription>(id);
			});
		}

		public void AddListener(IAudioManagerListener listener)
		{
			Listeners.Add(listener);
		}

		public void RemoveListener(IAudioManagerListener listener)
		{
			Listeners.Remove(listener);
		}

	}

}
