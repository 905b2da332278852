/*
 * Static helpers for a Unity game, grouped in one partial class: reflection-based construction,
 * deep copy through binary serialization, path and URL joining, string and array conversion,
 * hierarchy search and reparenting, 2D mouse picking, angle and viewport math, camera capture to
 * textures, UI widget updates, and chat and XML formatting. The string helpers share one
 * StringBuilder, and Copy shares one stream and formatter under its own lock; each call clears its
 * shared buffer before use and returns a new string or object. Several UI helpers find their
 * target through FindGameObject's slash-path rules before touching a component. Weak<T> at the end
 * wraps WeakReference with typed access and implicit conversions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using UnityEngine;
using System.Diagnostics;
using System.Reflection;

/// <summary>
/// Util.
/// 
/// 주옥같은 유틸리티들..! :)
/// </summary>
public partial class Util
{
  /// <summary>
  /// Looks the type up by full name only in the assembly holding this code, then calls its
  /// parameterless constructor; an unknown name gives a null type, which Activator.CreateInstance
  /// rejects with an exception.
  /// </summary>
  public static object CreateInstance(string className)
  {
    System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
    Type type = asm.GetType(className);
    return Activator.CreateInstance(type);
  }

  /// <summary>
  /// Same lookup, but Activator picks the constructor whose parameter types match the runtime types
  /// of args.
  /// </summary>
  public static object CreateInstance(string className, params object[] args)
  {
    System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
    Type type = asm.GetType(className);
    return Activator.CreateInstance(type, args);
  }

  public static object CreateInstance(Type type, params object[] args)
  {
    return Activator.CreateInstance(type, args);
  }

  /// <summary>
  /// Frame 0 is this method, so beforeStep + 1 skips it. With the default 1, if A calls B and B
  /// calls WhoCalledMe(), frame 2 is A and "A" is returned.
  /// </summary>
  public static string WhoCalledMe(int beforeStep = 1)
  {
    StackTrace st = new StackTrace();
    //0 자기 이름
    //1 호출한 함수
    StackFrame sf = st.GetFrame(beforeStep + 1);
    System.Reflection.MethodBase methodBase = sf.GetMethod();
    return methodBase.Name;
  }

  /// <summary>
  /// Lock, stream and formatter used only by Copy; every copy reuses the same stream, so all access
  /// goes through _lockMem.
  /// </summary>
  static object _lockMem = new object();
  static MemoryStream _memoryStream = new MemoryStream();
  static IFormatter _formatter = new BinaryFormatter();

  /// <summary>
  /// Deep-copies by serializing source into the shared stream and reading it back, so the whole
  /// object graph must be serializable or Serialize throws.
  /// </summary>
  static public T Copy<T>(object source)
  {
    //직렬화, 역직렬화 과정을 통한 복사
    lock (_lockMem)
    {
      // Truncating and rewinding discards bytes from the previous copy, so Deserialize sees only
      // this object.
      _memoryStream.SetLength(0);
      _memoryStream.Seek(0, SeekOrigin.Begin);
      _formatter.Serialize(_memoryStream, source);
      // Rewind after writing so Deserialize starts at the first byte just written.
      _memoryStream.Seek(0, SeekOrigin.Begin);
      return (T)_formatter.Deserialize(_memoryStream);
    }
  }

  /// <summary>
  /// Creates the directory, along with any missing parents as DirectoryInfo.Create does, only when
  /// it is absent.
  /// </summary>
  static public void CreateDirectory(string directory)
  {
    DirectoryInfo di = new DirectoryInfo(directory);
    if (!di.Exists)
    {
      di.Create();
    }
  }

  /// <summary>
  /// Both strings are normalized to forward slashes first, so "C:\a\b\c.txt" minus "C:/a" gives
  /// "/b/c.txt"; Replace removes every occurrence of parentPath, not only a leading one.
  /// </summary>
  static public string RemovePath(string fullPathName, string removeParentPath)
  {
    string path = fullPathName.Replace("\\", "/");
    string parentPath = removeParentPath.Replace("\\", "/");
    return path.Replace(parentPath, string.Empty);
  }

  /// <summary>
  /// Characters stripped from the end of each segment by CombineURL and MakePath.
  /// </summary>
  static private readonly char[] _trimOfUri = new char[] { '\\', '/' };

  static public string CombineURL(params string[] parts)
  {
    if (parts == null)
    {
      return string.Empty;
    }

    if (parts.Length <= 0)
    {
      return string.Empty;
    }
    
    lock (_lockStringBuilder)
    {
      _stringBuilder.Length = 0;
      // A null first segment contributes nothing, yet the next kept segment is still preceded by a
      // slash, so (null, "b") gives "/b".
      _stringBuilder.Append((parts[0] ?? string.Empty).TrimEnd(_trimOfUri));
      for (int i = 1; i < parts.Length; i++)
      {
        if (string.IsNullOrEmpty(parts[i]))
        {
          continue;
        }

        _stringBuilder.Append("/");
        _stringBuilder.Append((parts[i] ?? string.Empty).TrimEnd(_trimOfUri));
      }
      _stringBuilder.Replace('\\', '/');//<Note>윈도우즈는 역슬래쉬도 사용가능..그러나, 통일시킨다.
      return _stringBuilder.ToString();
    }
  }

  /// <summary>
  /// Unlike CombineURL, every argument, the first included, is skipped when null or empty, and a
  /// slash follows each kept segment until the final TrimEnd drops the last. Example: ("a\", "",
  /// "b/") appends "a/" and "b/", giving "a/b".
  /// </summary>
  static public string MakePath(params string[] args)
  {
    if (args == null)
    {
      return string.Empty;
    }

    if (args.Length <= 0)
    {
      return string.Empty;
    }

    lock (_lockStringBuilder)
    {
      _stringBuilder.Length = 0;
      for (int i = 0; i < args.Length; i++)
      {
        if (string.IsNullOrEmpty(args[i]))
        {
          continue;
        }
        _stringBuilder.Append((args[i] ?? string.Empty).TrimEnd(_trimOfUri));
        _stringBuilder.Append("/");
      }
      // Converts backslashes inside segments; trailing ones were already trimmed per segment.
      _stringBuilder.Replace("\\", "/");

      // When every argument was null or empty the builder is empty and the result is an empty
      // string.
      return _stringBuilder.ToString().TrimEnd(_trimOfUri);
    }
  }

  /// <summary>
  /// Adds a slash only when path does not already end in "/", and a dot only when ext does not
  /// start with one; an empty path yields just filename plus extension. Example: ("data", "save",
  /// "bin") and ("data/", "save", ".bin") both give "data/save.bin". ext must not be null because
  /// its Length is read.
  /// </summary>
  static public string MakeFullPathName(string path, string filename, string ext)
  {
    lock (_lockStringBuilder)
    {
      _stringBuilder.Length = 0;

      if (!string.IsNullOrEmpty(path))
      {
        _stringBuilder.Append(path);
        if (path.LastIndexOf("/") != path.Length - 1)
        {
          _stringBuilder.Append("/");
        }
      }
      _stringBuilder.Append(filename);
      if (ext.Length > 0)
      {
        if (ext.IndexOf(".") != 0)
        {
          _stringBuilder.Append(".");
        }
        _stringBuilder.Append(ext);
      }
      return _stringBuilder.ToString();
    }
  }

  /// <summary>
  /// Lock and buffer shared by the string helpers; each helper clears the buffer by setting Length
  /// to 0 before appending, and 512 is only the initial capacity.
  /// </summary>
  static private object _lockStringBuilder = new object();
  static private StringBuilder _stringBuilder = new StringBuilder(512);
  /// <summary>
  /// Same result as string.Format, built in the shared builder while holding the lock.
  /// </summary>
  static public string FormatString(string format, params object[] args)
  {
    lock (_lockStringBuilder)
    {
      _stringBuilder.Length = 0;
      _stringBuilder.AppendFormat(format, args);
      return _stringBuilder.ToString();
    }
  }

  /// <summary>
  /// Each element goes through StringBuilder.Append(object), so it contributes its ToString text
  /// and a null element adds nothing. Example: {1, 2, 3} gives "1,2,3"; a null or empty array gives
  /// an empty string.
  /// </summary>
  static public string FromArrayToString<T>(T[] array, string delimiter = ",")
  {
    if (array == null)
    {
      return string.Empty;
    }

    if (array.Length <= 0)
    {
      return string.Empty;
    }

    _stringBuilder.Length = 0;
    _stringBuilder.Append(array[0]);
    for (int i = 1; i < array.Length; i++)
    {
      _stringBuilder.Append(delimiter);//<Note>사용시 주의
      _stringBuilder.Append(array[i]);
    }

    return _stringBuilder.ToString();
  }

  /// <summary>
  /// Parses each piece with Convert.ToInt32, so "1,2,3" gives {1, 2, 3}. Null or empty input
  /// returns null rather than an empty array, and an empty or non-numeric piece makes Convert throw
  /// FormatException.
  /// </summary>
  static public int[] GetIntArray(string data, char delemiter = ',')
  {
    if (string.IsNullOrEmpty(data))
    {
      return null;
    }

    List<int> result = new List<int>();
    string[] stringArray = data.Split(delemiter);
    for (int i = 0; i < stringArray.Length; i++)
    {
      result.Add(Convert.ToInt32(stringArray[i]));
    }
    return result.ToArray();
  }

  /// <summary>
  /// Returns null for null or empty input; otherwise Split keeps empty pieces, so "a,,b" gives
  /// three elements.
  /// </summary>
  static public string[] GetStringArray(string data, char delemiter = ',')
  {
    if (string.IsNullOrEmpty(data))
    {
      return null;
    }

    return data.Split(delemiter);
  }

  // 타이머 문자열 반환
  static public string GetTimerString( int totalSecond )
  {
    // Hours are shown only when nonzero. Example: 3725 gives h = 1, m = 125 / 60 = 2, sec = 5 and
    // "01:02:05", while 125 gives "02:05".
    int h   = totalSecond / 3600;
    int m   = (totalSecond % 3600) / 60;
    int sec = (totalSecond % 3600) % 60;

    return 0 < h ? string.Format("{0:00}:{1:00}:{2:00}", h, m, sec)
                 : string.Format("{0:00}:{1:00}", m, sec);
  }

  /// <summary>
  /// When ConvertToVector3 returns false, the object just created is destroyed at once and null is
  /// returned, so no half-made object stays in the scene.
  /// </summary>
  static public GameObject CreateGameObject(string name, string vector3String)
  {
    GameObject newObj = new GameObject(name);
    Vector3 pos;
    if (!ConvertToVector3(vector3String, out pos))
    {
      UnityEngine.Object.DestroyImmediate(newObj);
      return null;
    }
    newObj.transform.position = pos;
    return newObj;
  }

  /// <summary>
  /// Resolves a slash-separated path of child names starting at go; any missing step returns null.
  /// </summary>
  static public GameObject FindGameObject(GameObject go, string path)
  {
    if (go == null)
    {
      return null;
    }
    if (string.IsNullOrEmpty(path))
    {
      return null;
    }

    string[] arr = path.Split('/');
    //<Note>이렇게 하는 이유는 아래와 같음.
    //Find("entry")는 findGameobject->"entry"인 것을 찾아옴
    //Find("/entry")는  findGameobject->"" -> "entry"인 것을 찾아옴. 결국 parent가 그러니까, parent가 되는 것.
    //Find("//entry")는 findGameobject->""->""- > "entry"인 것을 찾아옴(이건 의도한바 아님. 피하자)
    //즉, 이중 슬래쉬는 피하고, "/entry"는 parent를 찾는 것으로 간주하자.
    //또한, 이중 슬래쉬는, 이전 슬래쉬 문자열에 대한 parent를 참조
    //최초 슬래쉬가 나오면 최초 한번, 연속된 슬래쉬가 나오면, 두번
    bool repeat = false;
    // parent is the current node; each named piece descends through FindChild to a direct child of
    // that name.
    GameObject parent = go;
    for (int i = 0; i < arr.Length; i++)
    {
      // An empty piece comes from a leading, trailing or doubled slash. The first in a run only
      // arms repeat; the next climbs to the parent and disarms it. So "/entry" finds go's child
      // entry, "//entry" finds the child entry of go's parent, and "a//b" behaves like "a/b".
      if (string.IsNullOrEmpty(arr[i]))
      {
        if (repeat)
        {
          Transform tf = parent.transform.parent;
          if (tf == null)
          {
            return null;
          }

          parent = tf.gameObject;
          if (parent== null)
          {
            return null;
          }
        }
        repeat = !repeat;
        continue;
      }

      Transform o = parent.transform.FindChild(arr[i]);
      if (o == null)
      {
        return null;
      }

      parent = o.gameObject;
      if (parent == null)
      {
        return null;
      }
      // A named step resets the toggle so a later single slash does not climb.
      repeat = false;

    } //end for

    return parent;
  }

  //<Note>의도하지 않는 검색될 경우 주의
  static public GameObject FindFromAll(GameObject parent, string targetName)
  {
    // Depth-first preorder search by exact name: the object itself is checked first, then each
    // child subtree in index order, and the first match wins even if a shallower object in a later
    // subtree has the same name.
    if (parent == null)
    {
      return null;
    }

    if (parent.name == targetName)
    {
      return parent;
    }

    for (int i = 0; i < parent.transform.childCount; i++)
    {
      GameObject founded = FindFromAll(parent.transform.GetChild(i).gameObject, targetName);
      if (founded != null)
      {
        return founded;
      }
    }

    return null;
  }

  /// <summary>
  /// Compares squared distances, which order the same as true distances without a square root. Ties
  /// keep the earlier object because only a strictly smaller distance replaces the best; an empty
  /// array returns null.
  /// </summary>
  static public GameObject FindNearest(Vector3 center, GameObject[] objs)
  {
    GameObject result = null;
    float minDistance = Single.MaxValue;
    float distance = 0;

    for (int i = 0; i < objs.Length; i++)
    {
      distance = Vector3.SqrMagnitude(objs[i].transform.position - center);

      if (distance >= minDistance)
      {
        continue;
      }

      result = objs[i];
      minDistance = distance;
    }

    return result;
  }

  /// <summary>
  /// Saves the child's local position, rotation and scale, reparents, then restores them, so the
  /// child keeps its offset relative to the new parent; assigning Transform.parent alone would keep
  /// its world placement and recompute the locals.
  /// </summary>
  static public void AttachTo(Transform parent, Transform child)
  {
    if (child == null)
    {
      return;
    }

    var position = child.localPosition;
    var rotation = child.localRotation;
    var scale = child.localScale;

    child.parent = parent;
    child.localPosition = position;
    child.localRotation = rotation;
    child.localScale = scale;
  }

  /// <summary>
  /// Same steps on GameObjects; a null parent moves the child to the scene root, where the restored
  /// local values become its world values.
  /// </summary>
  static public void AttachTo(GameObject parent, GameObject child)
  {
    if (child == null)
    {
      return;
    }

    var position = child.transform.localPosition;
    var rotation = child.transform.localRotation;
    var scale = child.transform.localScale;

    child.transform.parent = parent == null ? null : parent.transform;
    child.transform.localPosition = position;
    child.transform.localRotation = rotation;
    child.transform.localScale = scale;
  }

  /// <summary>
  /// Returns the existing component of type T when there is one, so repeated calls never add a
  /// second copy.
  /// </summary>
  static public T AddComponent<T>(GameObject go) where T : Component
  {
    T component = go.GetComponent<T>();
    if (component != null)
    {
      return component;
    }

    return go.AddComponent<T>();
  }
    
  static public T GetComponent<T>(GameObject go) where T : Component
  {
    if (go == null)
    {
      return null;
    }

    return go.GetComponent<T>();
  }

  /// <summary>
  /// An empty pathName means go itself; otherwise the target is found with FindGameObject's path
  /// rules, and a missing object yields null rather than an exception.
  /// </summary>
  static public T GetComponent<T>(GameObject go, string pathName) where T : Component
  {
    if (go == null)
    {
      return null;
    }

    if (string.IsNullOrEmpty(pathName))
    {
      return go.GetComponent<T>();
    }

    GameObject child = FindGameObject(go, pathName);
    if (child == null)
    {
      return null;
    }

    return child.GetComponent<T>();
  }

  /// <summary>
  /// Accepts text like "(0.5, 1, 0, 1)" with optional quotes and parentheses and parses four
  /// comma-separated floats as r, g, b, a with invariant culture, so the decimal point is always a
  /// dot. On a parse error or fewer than four numbers it returns false, and result keeps any
  /// channels already parsed.
  /// </summary>
  static public bool ConvertToColor(string param, out Color result)
  {
    // Transparent black is what result holds when param is null or empty.
    result = Color.black;
    result.a = 0;

    if (string.IsNullOrEmpty(param))
    {
      return false;
    }

    try
    {
      string temp = param.Replace("\"", string.Empty);
      temp = temp.Replace("(", string.Empty);
      temp = temp.Replace(")", string.Empty);
      temp = temp.Replace("\"", string.Empty);

      string[] nums = temp.Split(',');
      result.r = float.Parse(nums[0], System.Globalization.CultureInfo.InvariantCulture);
      result.g = float.Parse(nums[1], System.Globalization.CultureInfo.InvariantCulture);
      result.b = float.Parse(nums[2], System.Globalization.CultureInfo.InvariantCulture);
      result.a = float.Parse(nums[3], System.Globalization.CultureInfo.InvariantCulture);
      return true;
    }
    catch (Exception ex)
    {
    }

    return false;
  }

  /// <summary>
  /// Enumerating a Transform yields only its direct children, so each recursion handles one more
  /// level until every descendant has the layer.
  /// </summary>
  static public void ChangeLayersRecursively(Transform trans, int layer)
  {
    trans.gameObject.layer = layer;
    foreach (Transform child in trans)
    {
      Util.ChangeLayersRecursively(child, layer);
    }
  }

  //00000000000001000000
  //00000000000000000010
  //00000000000000000010
  public static bool HasLayer(int sourcelayer, string layerName)
  {
    // Builds the one-bit mask of the named layer and tests it against sourcelayer, itself a bit
    // mask. Example: layer index 1 gives mask 2 (binary 10), so sourcelayer 2 or 3 returns true
    // and 4 returns false.
    if ((sourcelayer & (1 << LayerMask.NameToLayer(layerName))) == 0)
    {
      return false;
    }
    return true;
  }

  //<Note>몬스터나 주인공의 것이 아닌 것을 반환
  //<Note>일단.. 예외의 상황을 처리하기 까다로움... 주인공 및 몬스터가 여러겹 겹쳐있다든지 등등...
  public static GameObject GetPickingFromAll(int mask)
  {
    // Casts the mouse ray through the main camera and gathers every 2D hit on mask, then classes
    // each by its collider's parent: a PawnFsm whose owner is a Monster marks touchable, another
    // PawnFsm marks character, anything else etc. Within a class the last hit in the array wins.
    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
    RaycastHit2D[] rhs = Physics2D.GetRayIntersectionAll(ray, Mathf.Infinity, mask);

    Transform parentTransform = null;
    GameObject touchable = null;
    GameObject etc = null;
    GameObject character = null;
    for (int i = 0; i < rhs.Length; i++)
    {
      if (rhs[i].collider == null)
      {
        continue;
      }

      //<Note>유닛피격판의 명칭이 변경되면, 여기도 바꿔줘야 한다.
      parentTransform = rhs[i].collider.gameObject.transform.parent;
      if (parentTransform == null)
      {
        etc = rhs[i].collider.gameObject;
        continue;
      }

      PawnFsm pawnFsm = parentTransform.GetComponent<PawnFsm>();
      if (pawnFsm == null)
      {
        etc = rhs[i].collider.gameObject;
        continue;
      }

      if (pawnFsm.owner.pawnType == PawnType.Monster)
      {
        touchable = rhs[i].collider.gameObject;
      }
      else
      {
        character = rhs[i].collider.gameObject;
      }
    }

    if (touchable != null)
    {
      return touchable;
    }

    // A monster hit wins outright; otherwise any non-pawn hit makes the result null, so a
    // character is returned only when nothing else was hit.
    if (etc != null)
    {
      return null;
    }

    if (character != null)
    {
      return character;
    }

    return null;
  }

  public static GameObject GetPicking(int mask)
  {
    // Returns the first collider on mask that the mouse ray hits within 1000 units, or null.
    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
    RaycastHit2D rh = Physics2D.GetRayIntersection(ray, 1000f, mask);
    if (rh.collider != null)
    {
      return rh.collider.gameObject;
    }
    return null;
  }

  public static bool GetPickingPos(ref Vector3 result)
  {
    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
    int mask = 1 << Defines.layerGround;
    // Only the ground layer is tested; on a miss result is left unchanged, so callers must check
    // the return value.
    RaycastHit2D hit = Physics2D.GetRayIntersection(ray, 1000f, mask);
    if (hit.collider != null)
    {
      result = hit.point;
      return true;
    }
    return false;
  }

  public static void PrintMemory(Type type, int topCount = 10)
  {
    // Sorts every loaded object of type by runtime memory size, largest first, because the
    // comparer returns 1 when the first object is smaller.
    UnityEngine.Object[] arrangedObjs = Resources.FindObjectsOfTypeAll(type);

    Array.Sort(
      arrangedObjs,
      (obj, o2) =>
      {
        int size1 = Profiler.GetRuntimeMemorySize(obj);
        int size2 = Profiler.GetRuntimeMemorySize(o2);
        if (size1 == size2)
        {
          return 0;
        }
        else
        {
          return size1 < size2 ? 1 : -1;
        }
      }
    );

    int size = 0;
    string log = string.Empty;
    // Formats name, instance ID and size for at most topCount objects; integer division shows
    // anything under 1024 bytes as 0KB.
    for (int i = 0; i < arrangedObjs.Length && i < topCount; i++)
    {
      UnityEngine.Object obj = arrangedObjs[i];
      size = Profiler.GetRuntimeMemorySize(obj);

      log = string.Format("{0} Name[{1}]", log, obj.name);
      log = string.Format("{0} InstanceID[{1}]", log, obj.GetInstanceID());
      log = string.Format("{0} Size[{1}KB]\n", log, size/1024);
    }
  }

  //from에서 to로(to의 목표의 오른쪽이면 0~180, 왼쪽이면 181~359)
  public static float GetAngle(Vector3 fwd, Vector3 targetDir)
  {
    // Vector3.Angle is unsigned, 0 to 180; on the negative side around world up it is mirrored.
    // Example: fwd (1,0,0) and targetDir (0,0,1) give 90 and a cross product of (0,-1,0), whose
    // dot with up is -1, so 270 is returned. The last check turns a mirrored angle of nearly 360
    // back to about 0.
    float angle = Vector3.Angle(fwd, targetDir);
    if (GetAngleDir(fwd, targetDir, Vector3.up) == -1)
    {
      angle = 360 - angle;
      //before 360
      if (angle > 359.9999f) angle -= 360;
    }

    return angle;
  }

  protected static int GetAngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
  {
    // Returns the sign of (fwd × targetDir) · up; 0 means the vectors are parallel or opposite,
    // one is zero, or their cross product is perpendicular to up.
    Vector3 perp = Vector3.Cross(fwd, targetDir);
    float dir = Vector3.Dot(perp, up);

    if (dir > 0.0)
    {
      return 1;
    }
    else if (dir < 0.0)
    {
      return -1;
    }
    else
    {
      return 0;
    }
  }

  //from이 타겟에 대해서 어디에 위치하는지 graphic으로 보면서 판단할 것
  public static float GetAngle(Transform from, Vector3 to, ref bool reverse)
  {
    // Moves the offset into from's local space and measures the unsigned angle, 0 to 180, from
    // local up in the local XY plane, ignoring local z. reverse is only ever set to true, when the
    // target lies on local +x, so callers must clear it first.
    Vector3 direction = to - from.position;
    direction = from.InverseTransformDirection(direction);
    direction.Normalize();

    Vector2 dir = new Vector2(direction.x, direction.y);
    float angle = Vector2.Angle(Vector2.up, dir);

    if (dir.x > 0)
    {
      reverse = true;
    }

    return angle;
  }

  //https://ko.wikipedia.org/wiki/%EB%B2%A1%ED%84%B0#.EA.B0.90.EA.B0.81.EB.B9.84
  public static float GetAngleFromCross(Vector3 A, Vector3 B)
  {
    // Gives the angle in radians, signed by the z component of A × B: positive when B is
    // counterclockwise from A in the XY plane. Acos of the dot product equals the angle only for
    // unit vectors.
    float dotProduct = Vector3.Dot(A, B);

    if (A.x * B.y - A.y * B.x > 0)
      return Mathf.Acos(dotProduct);
    else
      return -Mathf.Acos(dotProduct);
  }

  public static Vector3 GetRandomPoint2D(float inner, float outer)
  {
    // Picks a radius in [inner, outer] and an angle in [-π, π], giving a point in that ring around
    // the origin on the XY plane; a uniform radius puts relatively more points near the inner edge
    // than uniform area sampling.
    float rad = UnityEngine.Random.Range(inner, outer);
    float angle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);

    Vector3 point = new Vector3(
      rad * Mathf.Cos(angle),
      rad * Mathf.Sin(angle),
      0);
    return point;
  }

  //https://docs.unity3d.com/kr/current/ScriptReference/Camera.WorldToViewportPoint.html
  public static bool IsInFrustum(Vector3 pos)
  {
    // Viewport coordinates run 0 to 1 across the main camera's view, and only x and y are tested.
    Vector3 posInVp = Camera.main.WorldToViewportPoint(pos);
    if (posInVp.x >= 0 && posInVp.x <= 1 && posInVp.y >= 0 && posInVp.y <= 1)
    {
      return true;
    }
    return false;
  }

  public static bool IsInFrustum(Camera camera, Vector3 pos, float radius)
  {
    // The radius becomes a viewport margin by dividing by orthographicSize, so an orthographic
    // camera is expected; the point counts while the widened box overlaps the 0..1 square.
    // Example: size 5 and radius 1 give 0.2, so a center at viewport x = -0.1 still passes.
    float radiusViewport = radius / camera.orthographicSize;
    Vector3 posInVp = camera.WorldToViewportPoint(pos);

    if (posInVp.x + radiusViewport < 0 || posInVp.x - radiusViewport > 1 || posInVp.y + radiusViewport < 0 || posInVp.y - radiusViewport > 1)
    {
      return false;
    }
    return true;
  }

  static public Vector3 GetVector3From2(object arg)
  {
    // arg must be a List<object> of at least two values; each goes through Convert.ToSingle, so
    // numeric strings and integer types both work, and z is always 0.
    List<object> list = arg as List<object>;
    return new Vector3(
      Convert.ToSingle(list[0]),
      Convert.ToSingle(list[1]),
      0);
  }

  static public Quaternion GetQuaternion(object angleZ)
  {
    // Rotation about z only, angleZ in degrees after Convert.ToSingle.
    return Quaternion.Euler(0, 0, Convert.ToSingle(angleZ));
  }

  /// <summary>
  /// Renders the camera once into a temporary RenderTexture with a 24-bit depth buffer, copies
  /// width by height pixels into resultTexture, then sets the camera target and active render
  /// texture back to null and destroys the temporary one. resultTexture must be at least width by
  /// height.
  /// </summary>
  public static bool Capture(Camera camera, int width, int height, ref Texture2D resultTexture)
  {
    if (camera == null)
    {
      return false;
    }

    if (width <= 0)
    {
      return false;
    }

    if (height <= 0)
    {
      return false;
    }

    if (resultTexture == null)
    {
      return false;
    }

    RenderTexture rt = new RenderTexture(width, height, 24);
    

    //camera
    camera.targetTexture = rt;
    camera.Render();

    //Texture
    RenderTexture.active = rt;
    // ReadPixels reads from RenderTexture.active, which is why rt was made active; Apply uploads
    // the copied pixels to the GPU.
    resultTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
    resultTexture.Apply();

    //camera
    camera.targetTexture = null;

    //Texture
    RenderTexture.active = null;

    //RenderTexture
    UnityEngine.Object.DestroyImmediate(rt);
    return true;

  }

  public static void WriteFile(string fullPathName, byte[] bytes)
  {
    try
    {
      // Replaces any existing file; exceptions reach the caller unchanged.
      File.WriteAllBytes(fullPathName, bytes);
    }
    catch (Exception)
    {
      throw;
    }
  }

  public static string MakeScreenshotFilename()
  {
    DateTime now = DateTime.Now;
    // Local time down to seconds, without zero padding, so two captures in the same second get the
    // same name.
    return "pellara_" + string.Format("{0}-{1}-{2}-{3}-{4}-{5}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
  }

  public static void TakeScreenshot(int width, int height, ref Texture2D texture, ref string filename)
  {
    // A new RGB24 texture of the requested size is allocated on each call and filled from the main
    // camera through Capture.
    texture = new Texture2D(width, height, TextureFormat.RGB24, false);
    Util.Capture(UnityEngine.Camera.main.GetComponent<Camera>(), width, height, ref texture);
    filename = MakeScreenshotFilename();
  }

  public static Texture2D MakeTexture2D(Texture2D source, float rate)
  {
    // Cuts a centered square whose side is about rate times the source width: x trims equal side
    // margins, y centers that side vertically. Example: 1000x800 with rate 0.5 gives x = 250, side
    // 500 and y = 150.
    int x = Mathf.FloorToInt(source.width * (1f - rate) * 0.5f);
    int width = source.width - (x * 2);
    int y = Mathf.FloorToInt((source.height - width) * 0.5f);
    int height = width;
    return MakeTexture2D(source, x, y, width, height);
  }

  public static Texture2D MakeTexture2D(Texture2D source, int x, int y, int width, int height)
  {
    // The source must be readable and the rectangle inside it; the copy goes into a new RGB24
    // texture.
    Color[] pixels = source.GetPixels(x, y, width, height);
    Texture2D result = new Texture2D(width, height, TextureFormat.RGB24, false);
    result.SetPixels(pixels);
    result.Apply();
    return result;
  }

  //<Note>해상도에 따른 값 계산
  static public int QueryFullSizeHeight(int targetHeight)
  {
    // Scales targetHeight by UI content aspect over screen aspect. Example: content 1280x720
    // (about 1.78) on a 1024x768 screen (about 1.33) gives a rate near 1.33, so 720 becomes about
    // 960.
    int w = TSingleton<UIManager>.Instance.GetContentWidth();
    int h = TSingleton<UIManager>.Instance.GetContentHeight();
    float rate1 = (float)w / (float)h;

    int width = Screen.width;
    int height = Screen.height;
    float rate2 = (float)width / (float)height;

    float rate = rate1 / rate2;
    return (int)(targetHeight * rate);
  }

  private void ReadFile(string fullPathName)
  {
    StreamReader sr = File.OpenText(fullPathName);
    if (sr == null)
    {
      return;
    }
    string input = sr.ReadLine();
    while (input != null)
    {
      input = sr.ReadLine();
    }
    sr.Close();
  }

  #region Convenience functions to use component function;
  //NGUI Helper

  //<Note>방어코드 추가(예외를 발생하지 않게, 컨트롤하는 동안)
  public static T[] GetComponentsInChildren<T>(GameObject go) where T : Component
  {
    if (go == null)
    {
      // A null or destroyed object yields an empty array, so callers can loop without a null
      // check.
      return new T[0];
    }

    return go.GetComponentsInChildren<T>();
  }

  public static void SetButtonEnable(GameObject root, string pathName, bool enable)
  {
    // Finds the button by path, then applies the default white enabled and gray disabled tints.
    UIButton uiButton = GetComponent<UIButton>(root, pathName);
    SetButtonEnable(uiButton, enable, Color.white, Color.gray);
  }

  public static void SetButtonEnable(GameObject go, bool enable)
  {
    UIButton uiButton = GetComponent<UIButton>(go);
    SetButtonEnable(uiButton, enable, Color.white, Color.gray);
  }

  public static void SetButtonEnable(UIButton uiButton, bool enable, Color textColor, Color grayColor)
  {
    // A null button is ignored.
    if (uiButton == null)
    {
      return;
    }

    // The button component and its BoxCollider are switched together; the state change is
    // immediate, and every active sprite on the button or its children gets textColor when
    // enabled, grayColor when disabled.
    uiButton.enabled = enable;
    if (enable)
    {
      uiButton.SetState(UIButtonColor.State.Normal, true);
    }
    else
    {
      uiButton.SetState(UIButtonColor.State.Disabled, true);
      textColor = grayColor;
    }

    UISprite[] uiSprites = GetComponentsInChildren<UISprite>(uiButton.gameObject);
    for (int i = 0; i < uiSprites.Length; i++)
    {
      uiSprites[i].color = textColor;
    }

    BoxCollider boxCollider = uiButton.GetComponent<BoxCollider>();
    if (boxCollider != null)
    {
      boxCollider.enabled = enable;
    }
  }

  public static void SetLabelText(GameObject root, string path, string text)
  {
    GameObject labelObj = FindGameObject(root, path);
    if (labelObj == null)
    {
      return;
    }

    // A missing object is ignored, but a found object must carry a UILabel or the assignment
    // throws; SetSprite below works the same way for UISprite.
    UILabel uiLabel = labelObj.GetComponent<UILabel>();
    uiLabel.text = text;
  }

  public static void SetSprite(GameObject root, string path, string spriteName)
  {
    GameObject spriteObj = FindGameObject(root, path);
    if (spriteObj == null)
    {
      return;
    }
    UISprite uiSprite = spriteObj.GetComponent<UISprite>();
    uiSprite.spriteName = spriteName;
  }

  //CommonTipViewer.cs
  //에서 이름 별로 text 검색
  public static string GetTextFromLabel(GameObject root, string parentName, string labelName = "lbl_text")
  {
    // Finds the first object named parentName anywhere under root, then the first named labelName
    // under it; any missing step, including a missing UILabel, returns an empty string.
    GameObject btnObj = FindFromAll(root, parentName);
    if (btnObj == null)
    {
      return string.Empty;
    }

    GameObject labelObj = FindFromAll(btnObj, labelName);
    if (labelObj == null)
    {
      return string.Empty;
    }

    UILabel labelObjLabel = labelObj.GetComponent<UILabel>();
    if (labelObjLabel == null)
    {
      return string.Empty;
    }

    return labelObjLabel.text;
  }

  public static int ResizeLabel(GameObject parent, string labelName = "Label")
  {
    UILabel label = GetComponent<UILabel>(parent, labelName);
    // Fits the label to its text, then makes the parent widget 50 wider than the label. Example: a
    // 120-wide label makes the widget 170, and 120 is returned.
    label.AssumeNaturalSize();

    int labelWidth = label.width;
    UIWidget widget = parent.GetComponent<UIWidget>();
    widget.width = labelWidth + 50;//right:25 + left:25
    return labelWidth;
  }
  #endregion;

  /// <summary>
  /// ScreenSpace를 NGUIWorldSpace로 변환
  /// </summary>
  /// <param name="pos"></param>
  /// <param name="parent">UI_World의 transform</param>
  /// <param name="cameraNGUI"></param>
  /// <returns></returns>
  public static Vector3 GetScreenToGuiSpace(Vector3 pos, Transform parent, Camera cameraNGUI)
  {
    // Screen pixels become 0..1 viewport values of the UI camera, clamped so off-screen points
    // land on the edge. Example: x = 540 on a 1080-pixel-wide camera becomes 0.5, the horizontal
    // center.
    pos.x = Mathf.Clamp01(pos.x / cameraNGUI.pixelWidth);//<Note>camera.pixelWidth는 현재 device의 해상도!
    pos.y = Mathf.Clamp01(pos.y / cameraNGUI.pixelHeight);
    Vector3 worldPos = cameraNGUI.ViewportToWorldPoint(pos);
    return parent.InverseTransformPoint(worldPos);//<Note>UI_World의 로컬로 변환해야 한다.
  }

  /// <summary>
  /// WorldSpace를 NGUIWorldSpace로 변환
  /// </summary>
  /// <param name="pos"></param>
  /// <param name="parent">UI_World의 transform</param>
  /// <param name="cameraNGUI"></param>
  /// <returns></returns>
  public static Vector3 GetWorldToUI(Vector3 pos, Transform parent, Camera cameraNGUI)
  {
    // The same viewport position is shared by both cameras, so the main camera's view of pos lines
    // up with the UI camera's world space before conversion into parent's local space.
    Vector3 worldPos = cameraNGUI.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(pos));
    worldPos.z = 0;//<Note>NGUI의 월드스페이스로 옮겨줄 때는 카메라에서의 z는 무시한다.
    return parent.InverseTransformPoint(worldPos);
  }


  static public void GetWeightUnit(long weight, ref int unit, ref float result)
  {
    // Divides by 1000 until the value is under 1000 or unit reaches the last index of
    // Defines.sprWeights. Example: with at least three entries, 2,500,000 becomes unit 2 and 2.5,
    // while 999 stays unit 0 and 999.
    unit = 0;
    double weightLocal = weight;
    while (unit < Defines.sprWeights.Count - 1)
    {
      if (weightLocal < 1000)
      {
        break;
      }
      weightLocal = weightLocal / 1000;
      ++unit;
    }

    result = Convert.ToSingle(weightLocal);
  }

  static public string GetCommaString(long data)
  {
    // Groups thousands with the current culture's separator, so 1234567 gives "1,234,567" where
    // the separator is a comma, and 0 prints as "0".
    return string.Format("{0:#,##0}", data);
  }

  /// <summary>
  /// 진동 패턴 생성
  /// </summary>
  /// <param name="intensity">간격을 조절, 값이 클수록 진동발생이 많아진다.</param>
  /// <param name="duration">절차를 조절</param>
  /// <returns></returns>
  static public long[] GenVibratorPattern(float intensity, long duration)
  {
    // abs is 0 at intensity 0.5 and 1 at 0 or 1, so check runs from 1 up to duration and noCheck
    // is 1 except at the extremes, where it is 0. The array holds 2 × duration / (check +
    // noCheck), truncated, alternating the two, with check first below 0.5. Example: intensity
    // 0.75, duration 10 give abs 0.5, check 5, noCheck 1, size 3 and [1, 5, 1].
    float abs = System.Math.Abs(intensity*2-1);
    long check = (long)(abs * (duration-1)) + 1;
    long noCheck = (abs == 1.0f ? 0 : 1);
    int arraySize = (int)(2 * (duration / (float)(check + noCheck)));
    long[] vibratePatten = new long[arraySize];
    for (int i = 0; i < arraySize; i++)
    {
      vibratePatten[i] = intensity < 0.5f ? (i % 2 == 0 ? check : noCheck) : (i % 2 == 0 ? noCheck : check);
    }
    return vibratePatten;
  }

  static public string GetChatString(ChatInfo chatInfo)
  {
    string str;
    // Both notice types pass chatInfo.text through Tm.Text as the format string, with n1, or n1
    // and n2; any other type formats a fixed template with n1 and the raw text.
    if (chatInfo.chatType == ChatType.GuildNotice1)
    {
      str = string.Format(Tm.Text(chatInfo.text), chatInfo.n1);
    }
    else if (chatInfo.chatType == ChatType.GuildNotice2)
    {
      str = string.Format(Tm.Text(chatInfo.text), chatInfo.n1, chatInfo.n2);
    }
    else
    {
      str = string.Format(Tm.Text("T_UI_GUILD_CHAT_MEMBER"), chatInfo.n1, chatInfo.text);
    }

    //get datetimedifference
    string time;
    // The largest nonzero unit of the elapsed time is shown: 1 day 3 hours shows days, 0 days 2
    // hours shows hours, and anything under a minute, or a date ahead of server time, falls to the
    // text without an argument.
    TimeSpan elapsedTime = AccountInfo.ServerNow - chatInfo.date;
    if (elapsedTime.Days > 0)
    {
      time = string.Format(Tm.Text("T_CHAT_BEFORE_DAYS"), elapsedTime.Days);
    }
    else if (elapsedTime.Hours > 0)
    {
      time = string.Format(Tm.Text("T_CHAT_BEFORE_HOURS"), elapsedTime.Hours);
    }
    else if (elapsedTime.Minutes > 0)
    {
      time = string.Format(Tm.Text("T_CHAT_BEFORE_MINS"), elapsedTime.Minutes);
    }
    else
    {
      time = string.Format(Tm.Text("T_CHAT_BEFORE_SECOND"));//초 단위는 없을 것.
    }

    str = string.Format("{0} {1}", str, time);

    return str;
  }

  //https://msdn.microsoft.com/en-us/library/z2613f6t(v=vs.85).aspx
  static public void AddElementToXml(XmlDocument xmlDocument, XmlNode rootNode, string elementName, string innerText)
  {
    // The element must be created by the same document that owns rootNode, or AppendChild throws;
    // it is appended as the last child.
    XmlElement xmlElement = xmlDocument.CreateElement(elementName);
    xmlElement.InnerText = innerText;
    rootNode.AppendChild(xmlElement);
  }

  public static void AddAttributeToXml(XmlDocument xmlDocument, XmlNode rootNode, string name, string value)
  {
    // rootNode must be an element, since Attributes is null for other node types; appending
    // replaces an existing attribute of the same name.
    XmlAttribute xmlAttribute = xmlDocument.CreateAttribute(name);
    xmlAttribute.Value = value;
    rootNode.Attributes.Append(xmlAttribute);
  }
}

/// <summary>
/// Typed wrapper over WeakReference: target casts Target to T, and the implicit conversions let a
/// strong T and a Weak&lt;T&gt; be assigned to each other.
/// </summary>
public class Weak<T> : WeakReference
{
  public Weak(T target) : base(target) { }
  public Weak(T target, bool trackResurrention) : base(target, trackResurrention) { }
  
  public T target
  {
    // Once the referent is collected Target is null, so the cast returns null for a reference type
    // and throws for a value type.
    get { return (T)Target; }
    set { Target = value; }
  }

  public static implicit operator Weak<T>(T target)
  {
    // A null T becomes a null Weak<T>, not a wrapper around null.
    return target == null ? null : new Weak<T>(target);
  }

  public static implicit operator T(Weak<T> source)
  {
    // A null wrapper gives default(T); a wrapper whose referent was collected gives whatever the
    // cast of a null Target gives.
    return source == null ? default(T) : (T)source.Target;
  }
}
