/*
 * Loads a Unity asset from a Resources path on first use and caches it, so later calls get the
 * cached object at once. LoadAsync(owner, callback) runs the coroutine on the given MonoBehaviour.
 * The coroutine waits one frame, starts at most one ResourceRequest, and gathers the callbacks of
 * callers who arrive while that request is pending into one shared delegate. That delegate fires
 * once with the loaded asset, or with null if nothing loaded. A null owner or an empty path
 * reports null straight away.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GalraLio.MyGym.Core.Assets
{
	[Serializable]
	public abstract class LazyLoadResource<ResourceT> : LazyLoadResourceBase
		where ResourceT : UnityEngine.Object
	{
		private UnityEngine.ResourceRequest loadRequest;
		private Action<ResourceT> onComplete;

		public new ResourceT Resource { get { return base.Resource as ResourceT; } }
		
		public float LoadProgress
		{
			get
			{
				if(loadRequest != null)
					return loadRequest.progress;
				else if(Resource != null)
					return 1.0f;
				else
					return 0.0f;
			}
		}

		public bool IsValidResource
		{
			get
			{
				return ResourceType != null && !String.IsNullOrEmpty(resourcePath);
			}
		}
		
		public LazyLoadResource()
			: base(typeof(ResourceT))
		{
		}

		public void LoadAsync(MonoBehaviour owner, Action<ResourceT> onComplete)
		{
			if(owner != null && !String.IsNullOrEmpty(resourcePath))
			{
				if(Resource != null)
				{
					loadRequest = null;
					onComplete?.Invoke(Resource);
					return;
				}
				
				IEnumerator coroutine = LoadAsync(onComplete);
				if(coroutine != null)
					owner.StartCoroutine(coroutine);
			}
			else
			{
				onComplete?.Invoke(null);
			}
		}

		public IEnumerator LoadAsync(Action<ResourceT> onComplete)
		{
			yield return null;
			
			if(!String.IsNullOrEmpty(resourcePath))
			{
				if(Resource != null)
				{
					loadRequest = null;
					onComplete?.Invoke(Resource);
					yield break;
				}
				else if (loadRequest == null)
				{
					loadRequest = Resources.LoadAsync<ResourceT>(resourcePath);
					loadRequest.allowSceneActivation = true;
				}
				
				AddOnCompleteCallback(onComplete);
				
				// Copied to a local because another coroutine waiting on the same request may
				// clear the field when it finishes first.
				UnityEngine.ResourceRequest request = loadRequest;
				if (!request.isDone)
					yield return request;
				
				base.Resource = request.asset;
				loadRequest = null;
				
				// The shared delegate is taken and cleared before it is invoked, so each callback
				// runs once and a second coroutine on the same request finds nothing left to call.
				Action<ResourceT> tmpOnComplete = this.onComplete;
				this.onComplete = null;
				tmpOnComplete?.Invoke(Resource);
			}
			else
			{
				onComplete?.Invoke(null);
			}
		}
		
		private void AddOnCompleteCallback(Action<ResourceT> onComplete)
		{
			if(onComplete != null)
			{
				if(this.onComplete != null)
					this.onComplete += onComplete;
				else
					this.onComplete = new Action<ResourceT>(onComplete.Invoke);
			}
		}
	}
}
