/*
 * Lazy singleton for plain classes: the first Instance access builds T by reflection through its
 * non-public parameterless constructor, and later accesses return that same object. CreateInstance
 * throws when T has any public constructor, so outside code cannot make a second instance with
 * new.
 */
using System;
using System.Reflection;
 
public abstract class TSingleton<T> where T : class
{
	protected static T _instance = null;
	
	protected TSingleton() 
	{
	}

	private static readonly object _lock = new object();

	public static T Instance
	{
		get
		{
			// The check and the creation happen together under the lock, so concurrent first calls
			// to Instance build only one object.
			lock(_lock) {
				if (TSingleton<T>._instance == null) {
					CreateInstance();
				}

				return TSingleton<T>._instance;
			}
		}
	}
	
	public static T CreateInstance()
	{
		if (_instance != null) {
			return _instance;
		}

		Type type = typeof(T);
		ConstructorInfo[] ctors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance);
		// Finds a private or protected constructor of T itself that takes no arguments.
		ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[0], new ParameterModifier[0]);
		
		if (ctors.Length > 0) {
			throw new Exception(type.FullName + " shouldn't have public constructor.");
		}

		if (ctor == null) {
			throw new Exception(type.FullName + " should have private or protected constructor");
		}

		try {
			TSingleton<T>._instance = ctor.Invoke(new object[0]) as T;
			return TSingleton<T>._instance;
		} catch (Exception e) {
			// Exceptions thrown by the constructor arrive wrapped by Invoke and are wrapped again
			// here with the type name.
			throw new Exception("The singleton couldn't be constructed, check if " + type.FullName + " has a default constructor", e);
		}
	}

    public virtual void Update()
    {
    }

    public virtual void Reset()
    {
    }

    /// <summary>
    /// Clears the shared reference, so the next Instance access builds a new T; nothing else is
    /// done to the old object.
    /// </summary>
    public virtual void Destory()
    {
        if (_instance != null) {
            _instance = null;
            return;
        }
    }
}
