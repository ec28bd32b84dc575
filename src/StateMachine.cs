/*
 * Plain-class counterpart of MonoStateMachine, holding one current State and driving its Begin,
 * Update and End actions through SwitchState and UpdateState. InitStates binds State fields to
 * State_<field>Begin, Update and End methods by reflection and skips states flagged SkipAutoInit.
 * InsertNewAction and ReplaceOldAction let a subclass add to or overwrite those actions by hand
 * afterwards. For states without the flag, a later InitStates call replaces any action set by
 * hand, so manual changes belong after it.
 */
using System;
using System.Reflection;

namespace Digger
{
    public class StateMachine
    {
        /// <summary>
        /// Selects which of a state's three actions an insert or replace targets.
        /// </summary>
        protected enum EStateType
        {
            Begin,
            Update,
            End
        }

        /// <summary>
        /// Whether a new action runs before or after the one already set.
        /// </summary>
        protected enum EInsertType
        {
            Before,
            After
        }

        private State _state;

        public StateMachine()
        {
        }

        public void SwitchState(State newState, bool force = false)
        {
            // A call with the current state is ignored unless force is set, which repeats End and
            // Begin on it.
            if(newState == _state && !force)
                return;

            if(_state != null)
                _state.End();

            _state = newState;
            if(_state != null)
                _state.Begin();
        }
        
        /// <summary>
        /// Forgets the current state without running its End.
        /// </summary>
        protected void CleanState()
        {
            _state = null;
        }

        protected void UpdateState()
        {   
            if(_state != null)
                _state.Update();
        }

        protected void InitStates()
        {
            Type type = GetType();
            Type stateType = Type.GetType("Digger.State");
            MethodInfo[] methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            foreach(var field in fields)
            {
                // Only fields declared exactly as State match; fields of any other type are
                // skipped.
                if(field.FieldType == stateType)
                {
                    State state = field.GetValue(this) as State;
                    if(state == null)
                        continue;

                    // States flagged SkipAutoInit keep whatever actions were already set on them.
                    if(state.SkipAutoInit)
                        continue;

                    MethodInfo beginAction = FindMethod("State_" + field.Name + "Begin", methods);
                    MethodInfo endAction = FindMethod("State_" + field.Name + "End", methods);
                    MethodInfo updateAction = FindMethod("State_" + field.Name + "Update", methods);

                    // A method that is not found leaves that action null; a found method is
                    // invoked by reflection with no arguments.
                    state.BeginAction = beginAction == null ? null : () => { beginAction.Invoke(this, new object[] { }); };
                    state.EndAction = endAction == null ? null : () => { endAction.Invoke(this, new object[] { }); };
                    state.UpdateAction = updateAction == null ? null : () => { updateAction.Invoke(this, new object[] { }); };
                }
            }
        }

        protected void InsertNewAction(State state, Action newAction, EStateType type, EInsertType insertType)
        {
            // Each case wraps the existing delegate in a new lambda that captures it, so repeated
            // inserts nest. With Begin set to A, inserting B After and then C Before runs C, A, B.
            switch(type)
            {   
                case EStateType.Begin:
                {
                    Action oldAction = state.BeginAction;
                    // With nothing set yet, the new action is used alone, whatever insertType
                    // says.
                    if(oldAction == null)
                        state.BeginAction = newAction;
                    else
                    {
                        if(insertType == EInsertType.After)
                            state.BeginAction = () => { oldAction.Invoke(); newAction.Invoke(); };
                        else
                            state.BeginAction = () => { newAction.Invoke(); oldAction.Invoke(); };

                    }
                }
                break;              
                case EStateType.Update:
                {
                    Action oldAction = state.UpdateAction;
                    if(oldAction == null)
                        state.UpdateAction = newAction;
                    else
                    {
                        if(insertType == EInsertType.After)
                            state.UpdateAction = () => { oldAction.Invoke(); newAction.Invoke(); };
                        else
                            state.UpdateAction = () => { newAction.Invoke(); oldAction.Invoke(); };
                    }
                }
                break;                
                case EStateType.End:
                {
                    Action oldAction = state.EndAction;
                    if(oldAction == null)
                        state.EndAction = newAction;
                    else
                    {
                        if(insertType == EInsertType.After)
                            state.EndAction = () => { oldAction.Invoke(); newAction.Invoke(); };
                        else
                            state.EndAction = () => { newAction.Invoke(); oldAction.Invoke(); };
                    }
                }
                break;
            }
        }
        
        /// <summary>
        /// Overwrites the chosen action outright and drops anything inserted earlier; passing null
        /// clears it.
        /// </summary>
        protected void ReplaceOldAction(State state, Action newAction, EStateType type)
        {
            switch(type)
            {   
                case EStateType.Begin:        
                    state.BeginAction = newAction;
                break;
                case EStateType.Update:
                    state.UpdateAction = newAction;
                break;
                case EStateType.End:
                    state.EndAction = newAction;
                break;
            }
        }

        protected bool IsState(State theState)
        {
            // With no current state, only a null argument matches.
            if(_state == null && theState == null)
                return true;
            if(_state == null)
                return false;
            return _state.Equals(theState);
        }

        private MethodInfo FindMethod(string methodName, MethodInfo[] methods)
        {
            for(int i = 0; i < methods.Length; i++)
            {
                MethodInfo method = methods[i];
                // Names are compared in lower case, and the first match in the array is returned.
                if(method.Name.ToLower() == methodName.ToLower())
                    return method;
            }
            return null;
        }
    }
}
