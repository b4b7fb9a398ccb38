/*
 * Captures one frame of a tow object as plain floats (tow state, joint flag, body pose, per-wheel
 * visual data and rigidbody velocities) so it can be serialized and replayed later. Records are
 * created empty with arrays sized to a wheel count, then refilled in place by SetRecordValue from
 * the live TowObject, its wheels and its Rigidbody.
 */
using UnityEngine;

namespace ParkingGame.Gameplay.Record
{
	[System.Serializable]
	public class TowObjectRecord : IFrameRecord 
	{
        public TowedObjectState recordedState;

        /// <summary>
        /// Copied from TowObject.jointConnected; on replay it is written back before ReapplyState,
        /// whose Busy branch uses it to choose between reconnecting the joint and setting up the
        /// slide.
        /// </summary>
        public bool jointConnected;

		/// <summary>
		/// Body's transform, stored as plain values
		/// </summary>
		public float bodyPositionX, bodyPositionY, bodyPositionZ,
					 bodyRotationX, bodyRotationY, bodyRotationZ, bodyRotationW;

		/// <summary>
		/// Wheel rotations
		/// </summary>
		public float[] wheelsRotationsX, wheelsRotationsY, wheelsRotationsZ, wheelsRotationsW;

        public float[] wheelAngularVelocity;

        /// <summary>
        /// Only the local height of each wheel's first child is kept; on replay that child's local
        /// x and z become zero.
        /// </summary>
        public float[] wheelsPositionsY;

        public float velocityX;
        public float velocityY;
        public float velocityZ;

        public float angularVelocityX;
		public float angularVelocityY;
		public float angularVelocityZ;
		
		public TowObjectRecord(int wheelCount) 
		{
			FrameTime                 = -1f;
			wheelsRotationsX          = new float[wheelCount];
			wheelsRotationsY          = new float[wheelCount];
			wheelsRotationsZ          = new float[wheelCount];
			wheelsRotationsW          = new float[wheelCount];
			wheelAngularVelocity      = new float[wheelCount];
			wheelsPositionsY          = new float[wheelCount];
		}

		/// <summary>
		/// Takes the wheel count from the tow object itself, so the arrays match the loop bound in
		/// SetRecordValue.
		/// </summary>
		public TowObjectRecord(float frameTime, TowObject recordedTowObject) : this(recordedTowObject.myWheels.NumberOfWheels)
		{
			SetRecordValue(frameTime, recordedTowObject);
		}

		#region IFrameRecord implementation

		public float FrameTime { get; set; }

		public void SetRecordValue (float frameTime, TowObject recordedTowObject)
		{
			FrameTime           = frameTime;

			recordedState = recordedTowObject.TowState;

            jointConnected = recordedTowObject.jointConnected;

            TowObjectWheels myWheels = recordedTowObject.myWheels;

            // A missing Rigidbody would throw at the velocity reads below; TowObject disables
            // itself in Awake when none is attached.
            Rigidbody myRigidbody = recordedTowObject.GetComponent<Rigidbody>();


            //Transform                    
            bodyPositionX       = recordedTowObject.transform.position.x;
			bodyPositionY       = recordedTowObject.transform.position.y;
			bodyPositionZ       = recordedTowObject.transform.position.z;
			
			bodyRotationX       = recordedTowObject.transform.rotation.x;
			bodyRotationY       = recordedTowObject.transform.rotation.y;
			bodyRotationZ       = recordedTowObject.transform.rotation.z;
            bodyRotationW       = recordedTowObject.transform.rotation.w;
            
            // While hooked, wheel data is skipped and the arrays keep whatever an earlier use of
            // this record wrote; replay also skips applying wheels for hooked records.
            if (recordedState != TowedObjectState.Hooked)
            {
                for (int i = 0; i < myWheels.NumberOfWheels; i++)
                {
                    // Reads the first child of each wheel transform in local space; the arrays
                    // must hold at least NumberOfWheels entries.
                    wheelsRotationsX[i] = myWheels.allWheels[i].transform.GetChild(0).localRotation.x;
                    wheelsRotationsY[i] = myWheels.allWheels[i].transform.GetChild(0).localRotation.y;
                    wheelsRotationsZ[i] = myWheels.allWheels[i].transform.GetChild(0).localRotation.z;
                    wheelsRotationsW[i] = myWheels.allWheels[i].transform.GetChild(0).localRotation.w;

                    wheelsPositionsY[i] = myWheels.allWheels[i].transform.GetChild(0).transform.localPosition.y;

                    wheelAngularVelocity[i] = myWheels.allWheels[i].rpm;
                }
            }
            
			velocityX       = myRigidbody.velocity.x;
			velocityY       = myRigidbody.velocity.y;
			velocityZ       = myRigidbody.velocity.z;
			
			angularVelocityX = myRigidbody.angularVelocity.x;
			angularVelocityY = myRigidbody.angularVelocity.y;
			angularVelocityZ = myRigidbody.angularVelocity.z;
		}

		#endregion
	}
}
