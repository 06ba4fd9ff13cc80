using UnityEngine;

/// <summary>
/// T must be an enum whose values run from 0 to count-1. Each value is cast to int and used as an
/// index into the delegate tables.
/// </summary>
public class StateMachine<T> where T : struct, System.IConvertible
{
 
   private System.Action[] StartState;
   private System.Action[] UpdateState;
   private System.Action[] EndState;
   private object stateClass;

   private bool isInitialized;

   public StateMachine(object owner)
   {
      if (!typeof(T).IsEnum)
      {
         throw new System.ArgumentException("T must be an enumerated type");
      }

      stateClass = owner;
      // Methods are looked up only once, here, so the Begin_, Update_ and End_ methods must
      // already exist on owner's runtime type.
      CreateDelegate();
   }

   public T oldState { get; private set; }
   public T currentState { get; private set; }
   public T newState { get; private set; }

   //destructor
   ~StateMachine()
   {
      for (int i = 0; i < StartState.Length; i++)
      {
         StartState[i] = null;
         UpdateState[i] = null;
         EndState[i] = null;
      }
   }

   // Sets the current state of the machine, this calls End for the previous state and begin on the newest state to which you just set.
   public void SetState(T state, bool forceUpdate = false)
   {
      if (!typeof(T).IsEnum) //Check Type
      {
         throw new System.ArgumentException("T must be an enumerated type");
      }

      //cache index of state requested
      int newStateIndex = (int) (object) state;

      //Don't update to the new state if we are already in it
      if (((int)(object)currentState == newStateIndex || (int)(object)newState == newStateIndex) && isInitialized)
      {
         // This is skipped before the first call, because currentState is then only default(T).
         // The first SetState therefore runs Begin even for the state with value 0.
         return;
      }

      //Cache our current index for readability
      int currentStateIndex = (int)(object)currentState;

      //Set newState to state in case we need to read it from within End() to know where we are changing to
      newState = state;

      //Check if function exists and call EndState from our current state if exists
      if (EndState[currentStateIndex] != null && isInitialized)
      {
         // End is not called on the first SetState, since there is no real previous state yet.
         EndState[currentStateIndex]();
      }

      isInitialized = true;

      // oldState and currentState change only after End has run, so End still sees the state being
      // left as currentState.
      oldState = currentState;
      currentState = state;

      //Call Start function because we are beginning a new state
      if (StartState[newStateIndex] != null)
      {
         StartState[newStateIndex]();
      }

      // forceUpdate runs the new state's Update in this same call, after its Begin.
      if (forceUpdate)
      {
         if (UpdateState[newStateIndex] != null)
         {
            UpdateState[newStateIndex]();
         }
      }
   }


   //Sets up our function tables
   private void CreateDelegate()
   {
      //caches our enum names
      string[] StateNames = System.Enum.GetNames(typeof(T));

      //sets our arrays to the size of our enum
      System.Array.Resize<System.Action>(ref StartState, StateNames.Length);
      System.Array.Resize<System.Action>(ref UpdateState, StateNames.Length);
      System.Array.Resize<System.Action>(ref EndState, StateNames.Length);

      for (int i = 0; i < StateNames.Length; i++)
      {
         // A method is found only by the exact enum name after the prefix. A missing method leaves
         // a null slot that is simply skipped.
         StartState[i] = ConfigureDelegate("Begin_" + StateNames[i]);
         UpdateState[i] = ConfigureDelegate("Update_" + StateNames[i]);
         EndState[i] = ConfigureDelegate("End_" + StateNames[i]);
      }
   }

   //Trys to find a function within the class that you
   //so that we can use our self statemachine with little setup
   private System.Action ConfigureDelegate(string functionName)
   {
      System.Reflection.MethodInfo methodInfo = stateClass.GetType().GetMethod(functionName,
         System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod);

      if (methodInfo != null)
      {
         // The method must take no arguments and return void to bind as System.Action, or
         // CreateDelegate throws.
         return (System.Action)System.Delegate.CreateDelegate(typeof(System.Action), stateClass, functionName);
      }

      return null;
   }

   //Call this to update the state machine. If it is in a state that contains no update do nothing.
   public void Update()
   {
      // Before any SetState this is default(T), so the state with value 0 gets updated.
      int state = (int)(object)currentState;

      if (UpdateState[state] != null)
      {
         UpdateState[state]();
      }
   }
}
