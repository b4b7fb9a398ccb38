using System;
using UnityEngine;

namespace ValvitixGhost
{
    /// <summary>
    /// A ghost car that plays back a recorded drive while enabled: each frame it takes the pose of
    /// the time played, between the two recorded frames around it. At the end of the drive it stops,
    /// disables itself and raises PlaybackEnded.
    /// </summary>
    public class GhostPlayer : MonoBehaviour
    {
        /// <summary>
        /// One recorded pose: seconds from the start, position and rotation (Euler angles) as x, y, z.
        /// </summary>
        [Serializable]
        public class Frame
        {
            public float time;
            public float[] position;
            public float[] rotation;
        }

        public event Action PlaybackEnded;

        Frame[] drive;
        float playTime;

        void Awake()
        {
            // Still until Play gives it a drive.
            enabled = false;
        }

        /// <summary>
        /// Plays the drive from its start.
        /// </summary>
        public void Play(Frame[] recordedDrive)
        {
            drive = recordedDrive;
            playTime = 0;
            Place();
            enabled = true;
        }

        void Update()
        {
            playTime += Time.deltaTime;
            Place();
            if (playTime >= drive[drive.Length - 1].time)
            {
                enabled = false;
                if (PlaybackEnded != null)
                {
                    PlaybackEnded();
                }
            }
        }

        void Place()
        {
            int next = Array.FindIndex(drive, frame => frame.time > playTime);
            if (next < 0)
            {
                next = drive.Length - 1;
            }
            Frame from = drive[Mathf.Max(next - 1, 0)];
            Frame to = drive[next];
            float t = Mathf.InverseLerp(from.time, to.time, playTime);
            transform.position = Vector3.Lerp(ToVector(from.position), ToVector(to.position), t);
            transform.rotation = Quaternion.Slerp(Quaternion.Euler(ToVector(from.rotation)), Quaternion.Euler(ToVector(to.rotation)), t);
        }

        static Vector3 ToVector(float[] xyz)
        {
            return new Vector3(xyz[0], xyz[1], xyz[2]);
        }
    }
}
