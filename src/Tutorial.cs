/*
 * Runs the first-launch tutorial as a chain of states on MonoStateMachine, each showing one hint
 * panel. After a delay, the control hint waits for a left or right input; the heat and coin hints
 * are then closed with their buttons. Start3rdTutorial and Stop3rdTutorial bracket a level-up hint
 * that moves on when the digger reports an added gear. Pause and continue hints follow and finish
 * the tutorial. The owner calls Init, then OnStartToPlay, then OnUpdate every frame, since the
 * delay counts down only there. The listeners fired along the way must be set before their states
 * begin.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Digger
{
    public class Tutorial : MonoStateMachine
    {
        [SerializeField]
        private GameObject _controlTutorial;
        [SerializeField]
        private GameObject _heatTutorial;
        [SerializeField]
        private Button _closeHeatTutorial;
        [SerializeField]
        private GameObject _coinTutorial;
        [SerializeField]
        private Button _closeCoinTutorial;
        [SerializeField]
        private GameObject _levelupTutorial;
        [SerializeField]
        private GameObject _pauseTutorial;
        [SerializeField]
        private GameObject _addgearTutorial;
        [SerializeField]
        private GameObject _pausebackTutorial;
        /// <summary>
        /// Delay in seconds before the prepare state enters its target, counted down with
        /// Time.deltaTime.
        /// </summary>
        [SerializeField]
        private float _tutorialStartTime;

        private Action _on1stTutorial;
        private Action _on2ndTutorial;
        private Action _on4thTutorial;
        private Action _on1stTutorialOver;
        private Action _on2ndTutorialOver;
        
        private Digger _digger;
        private float _timer;
        /// <summary>
        /// True from Init when this is not the first launch, or once the pause-back hint ends.
        /// While it is set, the public entry points that start states do nothing.
        /// </summary>
        private bool _tutorialDone = false;
        /// <summary>
        /// Lets ShouldGenerateCoin return true once the coin hint has closed, before the rest of
        /// the tutorial is done.
        /// </summary>
        private bool _shouldGenerateCoin = false;

        /// <summary>
        /// InitStates binds each of these fields, ignoring case, to the State_&lt;name&gt; methods
        /// below. Renaming a field without its methods leaves that state with no actions.
        /// </summary>
        private State prepare = new State();        
        private State control = new State();
        private State heat = new State();
        private State coin = new State();
        private State levelup = new State();
        private State pause = new State();
        private State addGear = new State();
        private State pauseback = new State();

        /// <summary>
        /// Where the prepare state goes once its delay runs out; it is set just before each switch
        /// to prepare.
        /// </summary>
        private State _prepareTarget = new State();

        public Tutorial()
        {
        }

        private void Awake()
        {
            // Registers itself on Game so other code reaches the tutorial through Game.Instance.
            Game.Instance.Tutorial = this;
        }

        public void Init(Digger digger)
        {
            // Binding must come before any SwitchState, or the states would run with null actions.
            InitStates();
            _closeHeatTutorial.onClick.AddListener(OnCloseHeatTutorial);
            _closeCoinTutorial.onClick.AddListener(OnCloseCoinTutorial);
            _controlTutorial.SetActive(false);
            _heatTutorial.SetActive(false);
            _coinTutorial.SetActive(false);
            _levelupTutorial.SetActive(false);
            _pauseTutorial.SetActive(false);
            _addgearTutorial.SetActive(false);
            _pausebackTutorial.SetActive(false);
            _digger = digger;
            _tutorialDone = !Game.Instance.IsFirstLaunch();
        }

        public void OnStartToPlay()
        {   
            if(!_tutorialDone)
            {
                _prepareTarget = control;
                // Going through prepare makes the control hint appear only after
                // _tutorialStartTime seconds.
                SwitchState(prepare);
            }
        }

        public void OnUpdate()
        {
            UpdateState();
        }

        public void Set1stTutorialListener(Action listener)
        {
            _on1stTutorial = listener;
        }

        public void Set2ndTutorialListener(Action listener)
        {
            _on2ndTutorial = listener;
        }

        public void Set4thTutorialListener(Action listener)
        {
            _on4thTutorial = listener;
        }

        public void Set1stTutorialOverListener(Action listener)
        {
            _on1stTutorialOver = listener;
        }

        public void Set2ndTutorialOverListener(Action listener)
        {
            _on2ndTutorialOver = listener;
        }

        private void State_PrepareBegin()
        {
           _timer = _tutorialStartTime;            
        }

        private void State_PrepareUpdate()
        {
            _timer -= Time.deltaTime;
            if(_timer <= 0)
            {
                SwitchState(_prepareTarget);
            }
        }

        private void State_ControlBegin()
        {
            // Invoked without a null check, so Set1stTutorialListener must have been called before
            // this state begins.
            _on1stTutorial();
            UIController.Instance._leftEvent.AddListener(OnControl);
            UIController.Instance._rightEvent.AddListener(OnControl);
            _controlTutorial.SetActive(true);
        }

        /// <summary>
        /// The first input from either event moves on; the pressed value is ignored.
        /// </summary>
        private void OnControl(bool value)
        {
            _prepareTarget = heat;
            // Leaving control runs State_ControlEnd, which unsubscribes both events and fires the
            // first-over listener.
            SwitchState(prepare);
        }

        private void State_ControlEnd()
        {
            UIController.Instance._leftEvent.RemoveListener(OnControl);
            UIController.Instance._rightEvent.RemoveListener(OnControl);
            _controlTutorial.SetActive(false);
            _on1stTutorialOver();
        }

        private void State_HeatBegin()
        {
            _on2ndTutorial();
            _heatTutorial.SetActive(true);
        }

        private void OnCloseHeatTutorial()
        {
            SwitchState(coin);
        }

        private void State_HeatEnd()
        {
            _heatTutorial.SetActive(false);
        }

        private void State_CoinBegin()
        {
            _coinTutorial.SetActive(true);
        }

        private void OnCloseCoinTutorial()
        {   
            // Switching to null runs State_CoinEnd and leaves no current state until
            // Start3rdTutorial.
            SwitchState(null);
        }

        private void State_CoinEnd()
        {
            _shouldGenerateCoin = true;
            _coinTutorial.SetActive(false);
            _on2ndTutorialOver();
        }

        private void State_levelupBegin()
        {
            // The digger's add-gear callback moves the tutorial from level-up to add-gear.
            _digger.SetAddGearListener(OnAddGear);
            _levelupTutorial.SetActive(true);
        }

        private void State_levelupEnd()
        {
            _levelupTutorial.SetActive(false);
        }

        private void State_AddGearBegin()
        {
            // Cleared right away so that later gear additions do not switch state again.
            _digger.SetAddGearListener(null);
            _addgearTutorial.SetActive(true);
        }

        private void State_AddGearEnd()
        {
            _addgearTutorial.SetActive(false);
        }

        private void OnAddGear()
        {
            SwitchState(addGear);
        }

        /// <summary>
        /// Can start from any state or from none; the current state, if any, runs its End first.
        /// </summary>
        public void Start3rdTutorial()
        {
            if(!_tutorialDone)
            {
                SwitchState(levelup);
            }
        }

        public void Stop3rdTutorial()
        {
            if(!_tutorialDone)
            {
                // The pause hint also waits out the prepare delay before appearing.
                _prepareTarget = pause;
                SwitchState(prepare);
            }
        }

        private void State_pauseBegin()
        {
            _pauseTutorial.SetActive(true);
            UIController.Instance._pauseEvent.AddListener(OnPause);
            _on4thTutorial();
        }

        private void OnPause()
        {
            SwitchState(pauseback);
        }

        private void State_pauseEnd()
        {
            _pauseTutorial.SetActive(false);
            UIController.Instance._pauseEvent.RemoveListener(OnPause);
        }

        private void State_pausebackBegin()
        {
            _pausebackTutorial.SetActive(true);
            UIController.Instance._continueEvent.AddListener(OnContinue);
        }

        private void OnContinue()
        {
            // Ending with null runs State_pausebackEnd, which marks the tutorial done.
            SwitchState(null);
        }

        private void State_pausebackEnd()
        {
            _pausebackTutorial.SetActive(false);
            UIController.Instance._continueEvent.RemoveListener(OnContinue);
            TutorialDone();
        }

        private void TutorialDone()
        {
            _tutorialDone = true;
        }

        public bool ShouldGenerateCoin()
        {
            // True for returning players, after the coin hint has closed, or after the whole
            // tutorial.
            return _shouldGenerateCoin || _tutorialDone;
        }
    }
}
