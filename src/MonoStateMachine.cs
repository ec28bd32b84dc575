/*
 * Holds one current State for a MonoBehaviour. SwitchState runs the old state's End and then the
 * new one's Begin, and UpdateState, called by a subclass each frame, runs its Update. InitStates
 * uses reflection to wire each non-null State field to methods named State_<field name>Begin, End
 * and Update, so subclasses call it before switching.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Digger
{
    public class MonoStateMachine : MonoBehaviour
    {        
        private State _state;

        public MonoStateMachine()
        {
        }

        public void SwitchState(State newState, bool force = false)
        {
            // Selecting the current state again does nothing unless force is set, which reruns End
            // and Begin on it.
            if(newState == _state && !force)
                return;

            if(_state != null)
                _state.End();

            _state = newState;
            if(_state != null)
                _state.Begin();
        }
        
        /// <summary>
        /// Drops the current state without running its End.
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
                // Only fields declared exactly as State are bound.
                if(field.FieldType == stateType)
                {
                    State state = field.GetValue(this) as State;
                    if(state == null)
                        continue;

                    MethodInfo beginAction = FindMethod("State_" + field.Name + "Begin", methods);
                    MethodInfo endAction = FindMethod("State_" + field.Name + "End", methods);
                    MethodInfo updateAction = FindMethod("State_" + field.Name + "Update", methods);

                    // A missing method leaves that action null; a found method is invoked by
                    // reflection with no arguments.
                    state.BeginAction = beginAction == null ? null : () => { beginAction.Invoke(this, new object[] { }); };
                    state.EndAction = endAction == null ? null : () => { endAction.Invoke(this, new object[] { }); };
                    state.UpdateAction = updateAction == null ? null : () => { updateAction.Invoke(this, new object[] { }); };
                }
            }
        }

        protected bool IsState(State theState)
        {
            if(_state == null)
                return theState == null;
            return _state.Equals(theState);
        }

        private MethodInfo FindMethod(string methodName, MethodInfo[] methods)
        {
            for(int i = 0; i < methods.Length; i++)
            {
                MethodInfo method = methods[i];
                // Case is ignored, so the field levelup binds to State_levelupBegin and addGear to
                // State_AddGearBegin. The first match in the array wins.
                if(method.Name.ToLower() == methodName.ToLower())
                    return method;
            }
            return null;
        }
    }
}
