/*
 * Loads resources asynchronously, one at a time, and caches them under a key built from type and
 * name. Load only queues a Reserved request and raises totalCount. Update starts at most one
 * request per frame, and only while loadings is empty. It answers from the datas cache when the
 * key exists; otherwise it runs a coroutine that loads, stores the result via Push and calls the
 * callback. Cached, finished and cancelled requests each raise completedCount, which drives
 * progress and isDone.
 */
using UnityEngine;
using System.Collections.Generic;

public class Storage : TMnSingleton<Storage>
{
	// 진행 목록
	public class Reserved
	{
		public RscType					rscType			{ get; protected set; }
		public RscPathType				rscPathType		{ get; protected set; }
		public string					rscName			{ get; protected set; }
		public string					pathFilename	{ get; protected set; }
		public string					fullPathName	{ get; protected set; }
		/// <summary>
		/// May be null; the request is still loaded, cached and counted.
		/// </summary>
		public System.Action<Result>	fnCompleted		{ get; protected set; }
		public object					customData		{ get; protected set; }
		/// <summary>
		/// Kept so Reset and ResetLoading can stop the load; it stays null for requests answered
		/// from the cache.
		/// </summary>
		public Coroutine				coroutine;
		
		/// <summary>
		/// The properties have protected setters, so Set is how a request is filled in.
		/// </summary>
		public void Set(RscType rscType, RscPathType rscPathType, string rscName, string pathFilename, string fullPathName, System.Action<Result> fnCompleted, object customData)
		{
			this.rscType = rscType;
			this.rscPathType = rscPathType;
			this.rscName = rscName;
			this.pathFilename = pathFilename;
			this.fullPathName = fullPathName;
			this.fnCompleted = fnCompleted;
			this.customData = customData;
		}
	}
	
	// 결과 데이터
	public class Data
	{
		public Data(string rscName, string pathFilename, string fullPathName, Object rscObject, AssetBundle assetBundle)
		{
			this.rscName = rscName;
			this.pathFilename = pathFilename;
			this.fullPathName = fullPathName;
			this.rscObject = rscObject;
			this.assetBundle = assetBundle;
		}
		
		/// <summary>
		/// Drops the object reference and, for bundle-backed data, unloads the bundle with
		/// allObjects passed through.
		/// </summary>
		public void Unload(bool allObjects)
		{
			if(rscObject != null)
			{
				rscObject = null;
			}
			
			if(assetBundle != null)
			{
				assetBundle.Unload(allObjects);
				assetBundle = null;
			}
		}
		
		public string					rscName			{ get; protected set; }
		public string					pathFilename	{ get; protected set; }
		public string					fullPathName	{ get; protected set; }
		public Object					rscObject		{ get; protected set; }
		public AssetBundle				assetBundle		{ get; protected set; }
		
		/// <summary>
		/// Prefers the directly loaded object and falls back to the bundle's mainAsset; returns
		/// null when neither exists.
		/// </summary>
		public Object GetObject()
		{
			if(rscObject != null)
				return rscObject;
			
			if(assetBundle != null && assetBundle.mainAsset != null)
				return assetBundle.mainAsset;
			
			return null;
		}
	}
	
	// 결과 송신 옵션 : 길게 쓰지 않도록
	public class Result
	{
		/// <summary>
		/// Pairs cached Data with the customData given to Load, so one cached asset can serve
		/// callers with different context.
		/// </summary>
		public Result(Data data, object customData)
		{
			this.data = data;
			this.customData = customData;
		}
		
		public Data						data			{ get; protected set; }
		public object					customData		{ get; protected set; }
	}
	
	
	// 데이터 보관 목록
	static Dictionary<string, Data>		datas			= new Dictionary<string, Data>(256);
	
	// 로딩 대기 중인 목록
	static Queue<Reserved>				queue			= new Queue<Reserved>(256);
	
	// 로딩 중인 목록
	static Dictionary<string, Reserved>	loadings		= new Dictionary<string, Reserved>(256);
	
	// 전체 로딩 대상 수
	public static int totalCount	{ get; protected set; }
	
	// 로딩 완료된 수
	public static int completedCount { get; protected set; }
	
	// 로딩 수치
	public static float progress		{ get { return totalCount == 0 ? 1.0f : (float)completedCount/(float)totalCount; } }
	
	// 로딩 종료 여부
	public static bool isDone			{ get { return totalCount == completedCount; } }
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	// 로딩 관련 설정 초기화
	public static void Reset()
	{
		// 로딩 리셋
		ResetLoadingCount();
		
		// 대기 목록 초기화
		queue.Clear();
		
		// Running loads are stopped before loadings is cleared; otherwise they would still cache
		// results and raise completedCount after the counts were zeroed.
		foreach(var reserved in loadings.Values)
		{
			if(reserved.coroutine != null)
			{
				// Coroutines belong to a MonoBehaviour, so this static method stops them through
				// the singleton instance.
				TMnSingleton<Storage>.Instance.StopCoroutine(reserved.coroutine);
			}
		}				
		
		// 진행 목록 초기화
		loadings.Clear();
		
		// 로드에셋 정리
		UnloadAll();
	}
	
	// 로딩 관련 설정 초기화
	public static void ResetLoading(RscType rscType)
	{
		// Matches are gathered first and removed afterwards, because a Dictionary cannot change
		// while its Values are being enumerated.
		List<Reserved> removed = new List<Reserved>();
		
		foreach(var reserved in loadings.Values)
		{
			if(reserved.coroutine == null)
				continue;
			
			if(reserved.rscType != rscType)
				continue;
			
			TMnSingleton<Storage>.Instance.StopCoroutine(reserved.coroutine);
			removed.Add(reserved);
			// A cancelled load counts as completed, so progress can still reach 1 and isDone can
			// turn true; queued requests of this type are left in the queue.
			completedCount++;
		}				
		
		for(int i = 0; i < removed.Count; ++i)
		{
			loadings.Remove(removed[i].pathFilename);
		}
	}
	
	// 로딩 수치 리셋
	public static void ResetLoadingCount()
	{
		totalCount = 0;
		completedCount = 0;
	}
	
	// 로드된 리소스 정리
	public static void UnloadAll(bool allObjects = true)
	{
		// allObjects goes to AssetBundle.Unload, where true also destroys objects already loaded
		// from the bundle.
		foreach(var data in datas.Values)
		{
			data.Unload(allObjects);
		}
		
		datas.Clear();
	}
	
	// 로드된 리소스 정리
	public static void Unload(string pathFilename, bool allObjects = true)
	{
		Data data;
		if(!datas.TryGetValue(pathFilename, out data))
			return;
		
		data.Unload(allObjects);
		datas.Remove(pathFilename);
	}
	
	// 리소스 파일 검색 (RscType + RscName)
	public static Object Find(RscType rscType, string rscName)
	{
		// Builds the same key Load used, so a lookup by type and name finds the asset once its
		// load has finished, and returns null before that.
		string pathFilename = MakePathFilename(rscType, rscName);
		return Find(pathFilename);
	}
	
	// 리소스 파일 검색 (RscType + RscName)
	public static Object Find(string pathFileName)
	{
		Data data = null;
		if(!datas.TryGetValue(pathFileName, out data))
			return null;
		
		return data.GetObject();
	}
	
	// RscType + RscName으로 리소스를 찾고 생성해서 리턴
	public static GameObject Create(RscType rscType, string rscName)
	{
		string pathFilename = MakePathFilename(rscType, rscName);
		return Create(pathFilename);
	}
	
	// pathFileName으로 리소스를 찾고 생성해서 리턴
	public static GameObject Create(string pathFilename)
	{
		Object obj = Find(pathFilename);
		if(obj == null)
			return null;
		
		// The cast yields null when the cached asset is not a GameObject.
		return Instantiate(obj) as GameObject;
	}
	
	// RscType + RscName으로 리소스를 찾고 생성해서 리턴
	public static GameObject Create(RscType rscType, string rscName, Vector3 pos, Quaternion rot)
	{
		string pathFilename = MakePathFilename(rscType, rscName);
		return Create(pathFilename, pos, rot);
	}
	
	// pathFileName으로 리소스를 찾고 생성해서 리턴
	public static GameObject Create(string pathFilename, Vector3 pos, Quaternion rot)
	{
		Object obj = Find(pathFilename);
		if(obj == null)
			return null;
		
		return Instantiate(obj, pos, rot) as GameObject;
	}
	
	// 파일의 경로와 파일 이름을 지정된 구분자로 연결해서 리턴해준다.
	public static string MakePathFilename(RscType rscType, string rscName)
	{
		// The key for datas and loadings ignores the path type, so one name loaded through
		// different path types shares one cache entry.
		return Util.MakePath(new string[] { System.Enum.GetName(typeof(RscType),rscType), rscName });
	}
	
	public static string MakeFullPathName(RscType rscType, RscPathType rscPathType, string rscName)
	{
		// The full path is only stored in Reserved and Data; the Resources load below uses
		// pathFilename instead.
		switch(rscPathType)
		{
		case RscPathType.Resources:
			return Util.MakePath(new string[] { Defines.pathResources, rscType.ToString(), rscName });
			
		case RscPathType.AssetBundle:		
			string path = Util.MakePath(rscType.ToString(), rscName);
			return Util.MakeFullPathName(Defines.pathRelease, path, Defines.extAssetBundle);
			
		default:				
			return Util.MakePath(new string[] { System.Enum.GetName(typeof(RscType),rscType), rscName });
		}
	}
	
	// 리소스 읽기 요청
	public static bool Load(RscType rscType, RscPathType rscPathType, string rscName, System.Action<Result> fnCompleted, object customData = null)
	{
		// Empty names are rejected before counting, so they never affect progress.
		if(string.IsNullOrEmpty(rscName))
			return false;
		
		string pathFilename = MakePathFilename(rscType, rscName);
		string fullPathName = MakeFullPathName(rscType, rscPathType, rscName);
		
		Reserved reserved = new Reserved();
		reserved.Set(rscType, rscPathType, rscName, pathFilename, fullPathName, fnCompleted, customData);
		queue.Enqueue(reserved);
		
		// Counted per request, including repeats of a resource that is already queued or cached,
		// and each repeat is answered separately.
		++totalCount;
		
		return true;
	}
	
	void Update()
	{
		if(queue.Count <= 0)
			return;
		
		// While any load is in flight the queue waits, so loads run strictly one after another.
		if(loadings.Count > 0)
			return;
		
		// 맨 앞을 훔쳐보고 같은걸 처리하고 있는지 체크해본다.
		// (리소스 파일 이름이 같을때만 중복으로 처리하면 안된다.)
		// (같은 리소스에 다른 onComplete를 가진 처리를 할 수 있으니?)
		Reserved reserved = queue.Peek();
		
		if(loadings.ContainsKey(reserved.pathFilename))
			return;
		
		if(queue.Count > 0)
		{			
			// 이름(경로포함)으로 이미 받은 리소스가 있는지 체크한다.
			reserved = queue.Peek();
			// A resource already in datas is answered synchronously and counted complete this
			// frame; two queued requests for one name load it once and serve the second from
			// cache.
			if(CheckExistingAndComplete(reserved.pathFilename, reserved.fnCompleted, reserved.customData))
				completedCount++;
			else
			{
				if(reserved.rscType == RscType.Scene)
					reserved.coroutine = StartCoroutine(DownloadScene(reserved));
				else
					reserved.coroutine = StartCoroutine(DownloadAssetBundle(reserved));
			}
			
			queue.Dequeue();
		}
	}
	
	// 보관된 리소스가 있는지 체크하고 있으면 처리한다.
	private static bool CheckExistingAndComplete(string pathFilename, System.Action<Result> fnCompleted, object customData)
	{
		Data data;
		if(!datas.TryGetValue(pathFilename, out data))
			return false;
		
		if(fnCompleted != null)
		{
			// Callback exceptions are logged rather than rethrown, so one failing caller cannot
			// halt the queue.
			Result result = new Result(data, customData);
			try
			{
				fnCompleted(result);
			}
			catch(System.Exception e)
			{
				Debug.LogError(e);
			}
		}
		
		return true;
	}
	
	// 씬으로된 리소스 읽기
	System.Collections.IEnumerator DownloadScene(Reserved reserved)
	{
		// Registering here blocks Update from starting another request until this one removes
		// itself.
		loadings.Add(reserved.pathFilename, reserved);
		
		if(reserved.rscPathType == RscPathType.Resources)
		{
			// Scenes load by name through SceneManager; other path types reach the end without
			// loading anything.
			AsyncOperation operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(reserved.rscName);
			yield return operation;
			
			if(operation.isDone && reserved.fnCompleted != null)
			{
				// This Data holds only the scene name and is not stored in datas, so every request
				// loads the scene again.
				Data data = new Data(reserved.rscName, reserved.rscName, reserved.rscName, null, null);
				Result result = new Result(data, reserved.customData);
				try
				{
					reserved.fnCompleted(result);
				}
				catch(System.Exception e)
				{
					Debug.LogError(e);
				}
			}
		}
		
		loadings.Remove(reserved.pathFilename);
		completedCount++;
	}
	
	// 일반 에셋번들 리소스 읽기
	System.Collections.IEnumerator DownloadAssetBundle(Reserved reserved)
	{
		loadings.Add(reserved.pathFilename, reserved);
		
		if(reserved.rscPathType == RscPathType.Resources)
		{
			// Loaded by the type-and-name key rather than fullPathName.
			ResourceRequest request = Resources.LoadAsync(reserved.pathFilename);
			while(!request.isDone)
				yield return null;
			
			var orig = request.asset;
			// When no asset is found, no callback is called, yet the request is still counted
			// complete below.
			if(orig != null)
			{
				// 멥핑
				Data data = Push(reserved.rscName, reserved.pathFilename, reserved.fullPathName, orig, null);
				
				// 결과 전달시 에러가 나더라도 방금 받은 리소스 처리는 했으니 검사해줘야 한다.
				if(data != null)
					CheckExistingAndComplete(reserved.pathFilename, reserved.fnCompleted, reserved.customData);
			}
		}
		
		// Both outcomes end here, so progress advances even when nothing was loaded.
		loadings.Remove(reserved.pathFilename);
		completedCount++;
	}
	
	// 리소스 맵핑 정리
	private static Data Push(string rscName, string pathFilename, string fullPathName, Object rscObject, AssetBundle assetBundle)
	{
		Data data = null;
		// An existing key keeps its earlier Data, and the newly given object is not stored.
		if(datas.TryGetValue(pathFilename, out data))
		{
			data = datas[pathFilename];
		}
		else
		{
			data = new Data(rscName, pathFilename, fullPathName, rscObject, assetBundle);
			datas.Add(pathFilename, data);
		}
		return data;
	}
}
