/*
 * Holds optional begin, end and update callbacks and runs each one only when it is set, so a state
 * can be built from delegates instead of a subclass; overrides of Begin, End or Update drop this
 * behaviour unless they call the base method.
 */
using UnityEngine;

namespace Digger
{
	public class State {
		private System.Action _beginAction;
		private System.Action _endAction;
		private System.Action _updateAction;
		protected bool _skipAutoInit = false;

		public State()
		{
		}
		
		public System.Action BeginAction
		{
			get { return _beginAction;}
			set { _beginAction = value;}
		}

		public System.Action EndAction
		{
			get { return _endAction;}
			set { _endAction  = value;}
		}

		public System.Action UpdateAction
		{
			get { return _updateAction;}
			set { _updateAction = value;}
		}

		public bool SkipAutoInit
		{
			get { return _skipAutoInit;}
			set { _skipAutoInit = value;}
		}

		public virtual void Begin()
		{
			if(_beginAction != null)
				_beginAction();
		}

		public virtual void End ()
		{
			if(_endAction != null)
				_endAction();
		}

		public virtual void Update()
		{
			if(_updateAction != null)
				_updateAction();
		}
	}
}
