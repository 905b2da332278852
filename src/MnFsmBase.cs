/*
 * Runs a state machine by naming convention: assigning currentState looks up methods on the
 * concrete subclass named State_Hook, such as Idle_Update, Idle_Enter or Idle_Exit, and binds them
 * to the Unity callbacks. Each Unity message here only calls its bound delegate, and the delegate
 * is a no-op when no such method exists. A state change starts the old state's Exit coroutine,
 * rebinds every hook, then starts the new state's Enter coroutine. Exit and Enter run as
 * coroutines, so after their first yield they run alongside the new state's Update.
 */
using System.Collections;
using System;
using System.Reflection;
using UnityEngine;
 
public abstract class MnFsmBase : MonoBehaviour
{
    private Enum _currentState;

    protected Action DoUpdate = () => DoNothing();
    protected Action DoLateUpdate = () => DoNothing();
    protected Action DoFixedUpdate = () => DoNothing();
 
    protected Action<Collider2D> DoOnTriggerEnter2D = (collider) => DoNothing(collider);
    protected Action<Collider2D> DoOnTriggerStay2D = (collider) => DoNothing(collider);
    protected Action<Collider2D> DoOnTriggerExit2D = (collider) => DoNothing(collider);
 
    protected Action<Collision2D> DoOnCollisionEnter2D = (collision) => DoNothing(collision);
    protected Action<Collision2D> DoOnCollisionStay2D = (collision) => DoNothing(collision);
    protected Action<Collision2D> DoOnCollisionExit2D = (collision) => DoNothing(collision);
 
    /// <summary>
    /// Before any state is set this is a no-op coroutine, so the first assignment to currentState
    /// starts a harmless Exit.
    /// </summary>
    protected Func<IEnumerator> ExitState = () => DoNothingCoroutine();
 
    public Enum currentState {
        get {
            return _currentState;
        }
        // There is no equality check, so assigning the current state again still runs Exit and
        // Enter.
        set {
            _currentState = value;
            ConfigureCurrentState();
        }
    }
 
    /// <summary>
    /// A subclass that overrides one of these callbacks must call base, or the state's delegate is
    /// never invoked.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        DoFixedUpdate();
    }
 
    protected virtual void OnTriggerEnter2D(Collider2D collider)
    {
        DoOnTriggerEnter2D(collider);
    }
 
    protected virtual void OnTriggerStay2D(Collider2D collider)
    {
        DoOnTriggerStay2D(collider);
    }
 
    protected virtual void OnTriggerExit2D(Collider2D collider)
    {
        DoOnTriggerExit2D(collider);
    }
 
    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        DoOnCollisionEnter2D(collision);
    }
 
    protected virtual void OnCollisionStay2D(Collision2D collision)
    {
        DoOnCollisionStay2D(collision);
    }
 
    protected virtual void OnCollisionExit2D(Collision2D collision)
    {
        DoOnCollisionExit2D(collision);
    }
 
    protected virtual void Update()
    {
        DoUpdate();
    }
 
    protected virtual void LateUpdate()
    {
        DoLateUpdate();
    }
 
    private void ConfigureCurrentState()
    {
        try {
            if (ExitState != null) {
                // ExitState still holds the outgoing state's delegate at this point, so the
                // coroutine that starts is the old state's Exit.
                StartCoroutine(ExitState());
            }
 
            DoFixedUpdate        = ConfigureDelegate("FixedUpdate"       , (Action)(() => DoNothing()));
 
            DoOnTriggerEnter2D   = ConfigureDelegate("OnTriggerEnter2D"  , (Action<Collider2D>)((collider) => DoNothing(collider)));
            DoOnTriggerStay2D    = ConfigureDelegate("OnTriggerStay2D"   , (Action<Collider2D>)((collider) => DoNothing(collider)));
            DoOnTriggerExit2D    = ConfigureDelegate("OnTriggerExit2D"   , (Action<Collider2D>)((collider) => DoNothing(collider)));
 
            DoOnCollisionEnter2D = ConfigureDelegate("OnCollisionEnter2D", (Action<Collision2D>)((collision) => DoNothing(collision)));
            DoOnCollisionStay2D  = ConfigureDelegate("OnCollisionStay2D" , (Action<Collision2D>)((collision) => DoNothing(collision)));
            DoOnCollisionExit2D  = ConfigureDelegate("OnCollisionExit2D" , (Action<Collision2D>)((collision) => DoNothing(collision)));
            
            DoUpdate             = ConfigureDelegate("Update"            , (Action)(() => DoNothing()));
            DoLateUpdate         = ConfigureDelegate("LateUpdate"        , (Action)(() => DoNothing()));
 
            // The new state's Exit is kept for the next transition; Enter is needed only now, so
            // it stays local.
            ExitState            = ConfigureDelegate("Exit"              , (Func<IEnumerator>)(() => DoNothingCoroutine()));
            Func<IEnumerator> EnterState = ConfigureDelegate("Enter" , (Func<IEnumerator>)(() => DoNothingCoroutine()));
 
            StartCoroutine(EnterState());
        } catch (Exception e) {
            Debug.LogError(e);
        }
    }
 
    private T ConfigureDelegate<T>(string methodRoot, T defaultMethod) where T : class
    {
        const BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
        // For example, state Run and root Update produce the name Run_Update; the enum's ToString
        // supplies the member name.
        string methodName = Util.FormatString("{0}_{1}", _currentState.ToString(), methodRoot);
        // GetType() is the runtime subclass; if several overloads share the name, GetMethod throws
        // AmbiguousMatchException, which the caller's catch logs.
        MethodInfo method = GetType().GetMethod(methodName, bindingFlags);
 
        if (method != null) {
            // The method is bound to this instance; its parameters and return type must be
            // compatible with T, or CreateDelegate throws.
            return Delegate.CreateDelegate(typeof(T), this, method) as T;
        } else {
            return defaultMethod;
        }
    }
 
    private static void DoNothing() { }
    private static void DoNothing(Collider2D collider) { }
    private static void DoNothing(Collision2D collider) { }
    /// <summary>
    /// Yields once, so a default Enter or Exit is a valid coroutine that ends after one frame.
    /// </summary>
    private static IEnumerator DoNothingCoroutine() { yield return 0; }
}
