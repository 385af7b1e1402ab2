/*
 * Runs an ordered list of timed effect actions: audio with random volume and pitch, particle emit,
 * play and stop, object or script toggling, messages, reparenting, rotation and animation. Start
 * schedules the first action with Invoke. ExecuteAction then performs the current action, picks
 * the next index and schedules itself again, so the chain runs on Invoke and direct recursion.
 * m_nActionIndex and m_nLoop (the current action's runs so far) hold the progress. The component's
 * enabled flag is set while actions play and cleared once the list is done, and ResetSequence
 * restarts from the first action.
 */
using UnityEngine;

/// <summary>
/// IDT_FxSequencer - The main task is to play sound and trigger particles with precise timing.
/// <remarks>
/// By placing this script on an object in the scene and connecting an audio or particle emitter, you can set up events in
/// a timeline.
/// <para />
/// Each action is triggered after its own delay, counted from the previous action.
/// <para />
/// Single actions can be repeated a number of times before the sequence moves on.
/// </remarks>
/// </summary>
public class IDT_FxSequencer : MonoBehaviour
{

    #region Action
    /// <summary>
    /// Action - used to define an action which is a call to an audio source play or particle system emission.
    /// </summary>
    [System.Serializable]
    public class ActionData
    {
        /// <summary>
        /// The type of the action.
        /// </summary>
        public FxSequencerActions _ActionType;
        /// <summary>
        /// If specified then this audio source will play.
        /// </summary>
        public AudioSource _AudioSource;
        /// <summary>
        /// If specified then this particle system will be emitted.
        /// </summary>
        public ParticleSystem _ParticleSystem;
        /// <summary>
        /// Object used in multiple actions.
        /// </summary>
        public GameObject _GameObject;
        /// <summary>
        /// Object which as a new parent.
        /// </summary>
        public GameObject _NewParent;
        /// <summary>
        /// this is the time to wait until this action will execute 
        /// if time is zero then this action will start imidiatly after 
        /// the last action.
        /// </summary>
        public float _Time;
        /// <summary>
        /// Message to broadcast.
        /// </summary>
        public string _Message;
        /// <summary>
        /// Animation Name
        /// </summary>
        public string _AnimationName;
        /// <summary>
        /// The GameObject with this tag will be dinamically
        /// discovered during the game and used as the message target.
        /// </summary>
        public string _MessageTargetTag;
        /// <summary>
        /// Animator State Name
        /// </summary>
        public string _AnimatorState;
        /// <summary>
        /// By what reference the message target will be acquired.
        /// </summary>
        public int _MessageTargetReference;
        /// <summary>
        /// If specified the message will be sent with these parameters.
        /// </summary>
        public float[] _MessageParameters;
        /// <summary>
        /// Number of particles to emit for a particle emitter.
        /// </summary>
        public int _ParticlesToEmit;
        /// <summary>
        /// Min Volume for the audioClip to play at
        /// </summary>
        public float _AudioVolumeMin = .5f;
        /// <summary>
        /// Max Volume for the audioClip to play at
        /// </summary>
        public float _AudioVolumeMax = 1f;
        /// <summary>
        /// Min Pitch for the audioClip to play at
        /// </summary>
        public float _AudioPitchMin = 1f;
        /// <summary>
        /// Max Pitch for the audioClip to play at
        /// </summary>
        public float _AudioPitchMax = 1f;
        /// <summary>
        /// Blend duration in seconds, used by PlayAnimation when a clip name is given.
        /// </summary>
        public float _AnimationCrossFadeTime;
        /// <summary>
        /// The activator type, used by some actions.
        /// Activator=0, Deactivator=1, Toggler=2
        /// </summary>
        public int _ActivationType;
        /// <summary>
        /// Extra runs of this action before the sequence moves on, each after this action's own
        /// _Time delay; 2 means three runs in total.
        /// </summary>
        public int _Loops;
        /// <summary>
        /// The rotation to set
        /// </summary>
        public Vector3 _Rotation;
        /// <summary>
        /// The script to dinamically enable/disable
        /// </summary>
        public MonoBehaviour _Script;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ActionData()
        {
        }

        /// <summary>
        /// Action - Copy constructor.
        /// </summary>
        public ActionData(ActionData source)
        {
            _ActionType = source._ActionType;
            _AudioSource = source._AudioSource;
            _ParticleSystem = source._ParticleSystem;
            _GameObject = source._GameObject;
            _NewParent = source._NewParent;
            _Time = source._Time;
            _Message = source._Message;
            _AnimationName = source._AnimationName;
            _MessageTargetReference = source._MessageTargetReference;
            _MessageTargetTag = source._MessageTargetTag;
            _AnimatorState = source._AnimatorState;
            
            // The parameter array gets its own copy, so editing one action's parameters leaves the
            // other alone; a null source array stays null here, and component and object
            // references are shared rather than duplicated.
            if (source._MessageParameters != null)
            {
                _MessageParameters = new float[source._MessageParameters.Length];
                for (int i = 0; i < _MessageParameters.Length; i++)
                {
                    _MessageParameters[i] = source._MessageParameters[i];
                }
            }

            _ParticlesToEmit = source._ParticlesToEmit;
            _AudioVolumeMin = source._AudioVolumeMin;
            _AudioVolumeMax = source._AudioVolumeMax;
            _AudioPitchMin = source._AudioPitchMin;
            _AudioPitchMax = source._AudioPitchMax;
            _AnimationCrossFadeTime = source._AnimationCrossFadeTime;
            _ActivationType = source._ActivationType;
            _Loops = source._Loops;
            _Rotation = source._Rotation;
            _Script = source._Script;
        }
    }

    #endregion

    /// <summary>
    /// Played in array order; each _Time is the wait after the previous action ran, or after Start
    /// for the first one.
    /// </summary>
    public ActionData[] _Actions;
    public bool _PlayOnAwake = true;

    private void Start()
    {
        // Invoke calls ExecuteAction by its name as a string, so renaming that method stops the
        // sequence without a compile error.
        if (_PlayOnAwake && _Actions.Length > 0)
        {
            Invoke("ExecuteAction", _Actions[0]._Time);
        }
    } 

    /// <summary>
    /// Index of the action to run next; it advances only when that action's _Loops count has run
    /// out.
    /// </summary>
    private int m_nActionIndex;
    private int m_nLoop;
    /// <summary>
    /// Set by ResetSequence and read at the end of ExecuteAction, after the current action has been
    /// performed.
    /// </summary>
    private bool m_ResetSequence;
    /// <summary>
    /// True while ExecuteAction performs the current action.
    /// </summary>
    private bool m_ExecutingAction;

    public void ResetSequence()
    {
        // A call made while ExecuteAction performs an action drops pending calls and leaves the
        // restart to the flag, which ExecuteAction reads once it finishes the current action.
        if (m_ExecutingAction)
        {
            CancelInvoke();
            m_ResetSequence = true;
        }
        else
        {
            // cold start
            CancelInvoke();
            m_nActionIndex = 0;
            m_nLoop = 0;
            // Otherwise any pending call is dropped and the sequence starts directly from the
            // first action and its delay.
            Invoke("ExecuteAction", _Actions[0]._Time);
        }
    }
    private void ExecuteAction()
    {
        // Stops the chain when the index is past the end: it logs and returns without scheduling
        // another call.
        if (m_nActionIndex >= _Actions.Length)
        {
            Debug.LogError("Sequencer.ActionIndex out of range. (" + m_nActionIndex + ") " + gameObject.name);
            return;
        }

        // Marks the sequence as running.
        enabled = true;
        m_ExecutingAction = true;

        switch (_Actions[m_nActionIndex]._ActionType)
        {
            case FxSequencerActions.AudioPlay:
                // Volume is a random value between min and max, scaled by the global effects
                // volume: with 0.5, 1 and SfxVolume 0.8 it lands between 0.4 and 0.8.
                _Actions[m_nActionIndex]._AudioSource.volume = UnityEngine.Random.Range(_Actions[m_nActionIndex]._AudioVolumeMin, _Actions[m_nActionIndex]._AudioVolumeMax) * GameSettings.SfxVolume;
                _Actions[m_nActionIndex]._AudioSource.pitch = UnityEngine.Random.Range(_Actions[m_nActionIndex]._AudioPitchMin, _Actions[m_nActionIndex]._AudioPitchMax);
                _Actions[m_nActionIndex]._AudioSource.Play();
                break;
            case FxSequencerActions.ParticleSystemEmit:
                _Actions[m_nActionIndex]._ParticleSystem.Emit(_Actions[m_nActionIndex]._ParticlesToEmit);
                break;
            case FxSequencerActions.ParticleSystemPlay:
                _Actions[m_nActionIndex]._ParticleSystem.Play();
                break;
            case FxSequencerActions.GameObjectActivation:
                if (_Actions[m_nActionIndex]._GameObject == null)
                    break;
                // _ActivationType 0 activates, 1 deactivates, and any other value flips the
                // object's own active state.
                _Actions[m_nActionIndex]._GameObject.SetActive
                (
                    _Actions[m_nActionIndex]._ActivationType == 0 ? true :
                    _Actions[m_nActionIndex]._ActivationType == 1 ? false :
                    !_Actions[m_nActionIndex]._GameObject.activeSelf
                );
                break;
            case FxSequencerActions.SendMessage:
                // With reference 1 and a tag set, the target is looked up on every run and the
                // found object replaces _GameObject; when no object has the tag the lookup gives
                // null and the action is skipped.
                if (_Actions[m_nActionIndex]._MessageTargetReference == 1 && _Actions[m_nActionIndex]._MessageTargetTag != string.Empty)
                {
                    _Actions[m_nActionIndex]._GameObject = GameObject.FindWithTag(_Actions[m_nActionIndex]._MessageTargetTag);
                }

                if (_Actions[m_nActionIndex]._GameObject == null)
                    break;

                // With no parameters the bare message is sent, with one that float is sent, and
                // with more the whole float array goes as a single argument; DontRequireReceiver
                // keeps a target without a handler from logging an error.
                if (_Actions[m_nActionIndex]._MessageParameters.Length == 0)
                    _Actions[m_nActionIndex]._GameObject.SendMessage(_Actions[m_nActionIndex]._Message, SendMessageOptions.DontRequireReceiver);
                else if (_Actions[m_nActionIndex]._MessageParameters.Length == 1)
                    _Actions[m_nActionIndex]._GameObject.SendMessage(_Actions[m_nActionIndex]._Message, _Actions[m_nActionIndex]._MessageParameters[0], SendMessageOptions.DontRequireReceiver);
                else
                    _Actions[m_nActionIndex]._GameObject.SendMessage(_Actions[m_nActionIndex]._Message, _Actions[m_nActionIndex]._MessageParameters, SendMessageOptions.DontRequireReceiver);
                break;
            case FxSequencerActions.SetParent:
                if (_Actions[m_nActionIndex]._GameObject == null)
                    break;

                // A null new parent detaches the object to the scene root; assigning
                // transform.parent keeps its world position.
                if (_Actions[m_nActionIndex]._NewParent == null)
                {
                    _Actions[m_nActionIndex]._GameObject.transform.parent = null;
                }
                else
                {
                    _Actions[m_nActionIndex]._GameObject.transform.parent = _Actions[m_nActionIndex]._NewParent.transform;
                }
                break;
            case FxSequencerActions.PlayAnimation:
                if (_Actions[m_nActionIndex]._GameObject == null)
                    break;
                
                // An empty name plays the component's default clip; otherwise a positive
                // cross-fade time blends into the named clip, and zero or less switches to it at
                // once.
                if (_Actions[m_nActionIndex]._AnimationName == string.Empty)
                {
                    _Actions[m_nActionIndex]._GameObject.animation.Play();
                }
                else if (_Actions[m_nActionIndex]._AnimationCrossFadeTime > 0)
                {
                    _Actions[m_nActionIndex]._GameObject.animation.CrossFade
                        (_Actions[m_nActionIndex]._AnimationName, _Actions[m_nActionIndex]._AnimationCrossFadeTime);
                }
                else
                {
                    _Actions[m_nActionIndex]._GameObject.animation.Play(_Actions[m_nActionIndex]._AnimationName);
                }
                break;
            case FxSequencerActions.SetAnimatorState:
                if (_Actions[m_nActionIndex]._GameObject == null)
                    break;

                _Actions[m_nActionIndex]._GameObject.GetComponent<Animator>().Play(_Actions[m_nActionIndex]._AnimatorState);
                
                break;
            case FxSequencerActions.ParticleSystemStop:
                _Actions[m_nActionIndex]._ParticleSystem.Stop();
                break;
            case FxSequencerActions.SetRotation:
                _Actions[m_nActionIndex]._GameObject.transform.localRotation = Quaternion.Euler(_Actions[m_nActionIndex]._Rotation);
                break;
            case FxSequencerActions.EnableScript:
                // Uses the same rule as GameObjectActivation (0 enables, 1 disables, other values
                // toggle), applied to the script's enabled flag.
                _Actions[m_nActionIndex]._Script.enabled =
                    _Actions[m_nActionIndex]._ActivationType == 0 ? true :
                    _Actions[m_nActionIndex]._ActivationType == 1 ? false :
                    !_Actions[m_nActionIndex]._Script.enabled;
                break;
        }
        m_ExecutingAction = false;

        // A reset requested while this action ran restarts from index 0 before any loop or index
        // bookkeeping, so the current action's repeat count is not used up.
        if (m_ResetSequence)
        {
            m_ResetSequence = false;
            m_nActionIndex = 0;
            m_nLoop = 0;
            CancelInvoke();
            Invoke("ExecuteAction", _Actions[m_nActionIndex]._Time);
            return;
        }

        // Example with _Loops 2: the count of runs goes to 1, then 2, and only the third run
        // advances the index.
        if (m_nLoop == _Actions[m_nActionIndex]._Loops)
        {
            m_nLoop = 0;
            m_nActionIndex++;
        }
        else
        {
            m_nLoop++;
        }

        if (m_nActionIndex < _Actions.Length)
        {
            // Clears any other pending call so that only one scheduled ExecuteAction exists at a
            // time.
            CancelInvoke();
            
            // A zero delay runs the next action within this same call: with times 0.5, 0 and 1,
            // the first two run together after half a second and the third runs one second later.
            if (_Actions[m_nActionIndex]._Time == 0)
            {
                ExecuteAction();
                return;
            }

            Invoke("ExecuteAction", _Actions[m_nActionIndex]._Time);
        }
        else
        {
            // Disabling marks the sequence as finished, which lets ResetSequence take the
            // cold-start path.
            enabled = false;
        }
    }

    /// <summary>
    /// Unity stores these values as integers in serialized actions, so reordering or inserting
    /// entries changes what saved actions do.
    /// </summary>
    public enum FxSequencerActions
    {
        ParticleSystemEmit, ParticleSystemPlay, AudioPlay, GameObjectActivation, SendMessage, SetParent, PlayAnimation, SetAnimatorState, ParticleSystemStop, SetRotation, EnableScript
    }
}
