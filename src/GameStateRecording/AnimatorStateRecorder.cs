/*
 * Records an Animator's layer-0 state hash and normalized time, and optionally its transform, into
 * an AnimatorState by time, and restores them when scrubbing and when a rewind stops. The
 * component registers with GameStateRecorder once an instance exists, polling each frame until
 * then. InitObject must run before RecordFrame, SetFrame or Reset, because it creates the
 * trackers.
 */
using UnityEngine;
using System.Collections;

namespace GameStateRecording
{
    public class AnimatorStateRecorder : MonoBehaviour, IObjectStateRecorder
    {
        private AnimatorState animatorState;
        private Animator animator;

        private Transform objectTransform;
        /// <summary>
        /// When false, the transform trackers keep only their initial values and SetFrame leaves
        /// the transform alone.
        /// </summary>
        public bool recordTransform = false;


        #region PROPERTIES
        public IObjectState ObjectState { get { return animatorState; } }
        public float BufferLengthSeconds { get; private set; }
        #endregion

        #region INITIALIZATION

        private void Awake()
        {
            objectTransform = transform;

            // If an instance exists but recording is off, the coroutine still finds it at once and
            // registers.
            if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
            {
                Init();
            }
            else StartCoroutine("WaitForGameStateRecorder");
        } // end of Awake()
        IEnumerator WaitForGameStateRecorder()
        {
            while (GameStateRecorder.Instance == null) yield return new WaitForEndOfFrame();
            Init();
        } // end of WaitForGameStateRecorder()
        private void Init()
        {
            animator = GetComponent<Animator>();
            GameStateRecorder.Instance.RegisterRecorder(this);
        } // end of Init()

        private void OnDestroy()
        {
            if (GameStateRecorder.Instance != null)
            {
                GameStateRecorder.Instance.DeregisterRecorder(this);
            }
        }

        /// <summary>
        /// Truncates only the hash and normalized-time histories; the transform histories are left
        /// as they are.
        /// </summary>
        public void Reset()
        {
            animatorState.stateHash.RemoveToTime(0);
            animatorState.stateNormalizedTime.RemoveToTime(0);
        }
        #endregion

        #region IMPLEMENTATION

        // called when first recorded
        public void InitObject(float bufferLengthSeconds)
        {
            BufferLengthSeconds = bufferLengthSeconds;
            animatorState = new AnimatorState();
            // Seeded with the current layer-0 state, with normalized time starting at 0.
            animatorState.stateHash = new ValueChangeTracker<int>(animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
            animatorState.stateNormalizedTime = new ValueChangeTracker<float>(0);

            animatorState.position = new ValueChangeTracker<Vector3>(objectTransform.position);
            animatorState.rotation = new ValueChangeTracker<Quaternion>(objectTransform.rotation);
            animatorState.scale = new ValueChangeTracker<Vector3>(objectTransform.localScale);
        }


        public void StartRewind(float time)
        {
            animator.StopPlayback();            
            // Records the frame at rewind start, so the state at that moment is in the history.
            RecordFrame(time);
        }


        public void StopRewind(float time)
        {
            // The animator is toggled off and on, then played from the state recorded at the
            // rewind's end time.
            animator.enabled = false;
            animator.enabled = true;

            animator.Play(
                                animatorState.stateHash.GetValue(time),
                                0,
                                animatorState.stateNormalizedTime.GetValue(time));

        }

        // record every gameplay update
        public void RecordFrame(float time)
        {
            if (animator != null)
            {
                // Only layer 0 is recorded; other layers are not restored.
                var animatorInfo = animator.GetCurrentAnimatorStateInfo(0);
                animatorState.stateHash.AddChange(time, animatorInfo.fullPathHash);
                animatorState.stateNormalizedTime.AddChange(time, animatorInfo.normalizedTime);
                if (recordTransform)
                {
                    animatorState.position.AddChange(time, objectTransform.position);
                    animatorState.rotation.AddChange(time, objectTransform.rotation);
                    animatorState.scale.AddChange(time, objectTransform.localScale);
                }
            }
        }

        public void SetFrame(float time)
        {
            animator.Play(
                animatorState.stateHash.GetValue(time),
                0,
                animatorState.stateNormalizedTime.GetValue(time));
            // Play takes effect on the next animator update, so an explicit 0.01 s update shows
            // the pose immediately, slightly past the recorded time.
            animator.Update(0.01f);

            if (recordTransform)
            {
                objectTransform.position = animatorState.position.GetValue(time);
                objectTransform.rotation = animatorState.rotation.GetValue(time);
                objectTransform.localScale = animatorState.scale.GetValue(time);
            }
        }

        #endregion
    }
}
