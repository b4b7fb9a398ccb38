/*
 * Records and replays a tow object's state at fixed intervals on top of the interval recorder
 * base. Start finds the TowObject and its wheels and runs the base Awake only when recording is
 * enabled; InitObject then sizes the buffer and scratch arrays from the wheel count, so Start must
 * have found the wheels first. On replay SetObjectState restores tow state before blending the
 * pose toward the next record, and StopRewind hands control back to the TowObject.
 */
using ParkingGame.Common;
using UnityEngine;

namespace ParkingGame.Gameplay.Record
{
	/// <summary>
	/// Tow object recorder - extension of interval frame recorder, custom object state, record, SetObjectState and custom records.
	/// </summary>
	public class TowObjectStateRecorder : IntervalFrameRecorder<TowObjectRecord>
	{
		private TowObjectState                  towObjectState;
		private TowObject                       towObject;
		private TowObjectWheels                 towObjectWheels;

		/// <summary>
		/// Scratch values reused on every replay call; the Next fields hold the following record's
		/// values for interpolation.
		/// </summary>
		private Quaternion                      bodyRotation;
		private Vector3                         bodyPosition;

		private Quaternion[]                    wheelRotations;
		private Vector3[]                       wheelPositions;

		private Quaternion                      bodyRotationNext;
		private Vector3                         bodyPositionNext;

		private Quaternion[]                    wheelRotationsNext;

		private float                           steer;
		
		public override IObjectState ObjectState { get { return towObjectState; } }

		/// <summary>
		/// Records of TowObjectRecords.
		/// </summary>
		/// <value>The records.</value>
		public override TowObjectRecord[] Records { get { return towObjectState.records; } }

		/// <summary>
		/// We don't execute base method.
		/// </summary>
		protected override void Awake ()
		{

		}
		
		/// <summary>
		/// If recording enabled - we get the tow object and we execute base method.
		/// </summary>
		protected void Start()
		{
			// With recording disabled towObject stays null, so RecordFrame does nothing.
			if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
            {
				
				towObject = GetComponent<TowObject>();
                towObjectWheels = GetComponentInChildren<TowObjectWheels>();
				
				base.Awake();
			}
		}

		public override void InitObject (float bufferLengthSeconds)
		{
			base.InitObject (bufferLengthSeconds);

			// Buffer slots = ceil(BufferLengthSeconds / recordInterval); for 10 s at a 0.3 s
			// interval that is ceil(33.3) = 34, rounding up so the whole duration fits.
			towObjectState = new TowObjectState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval), towObjectWheels.NumberOfWheels);

			wheelRotations = new Quaternion[towObjectWheels.NumberOfWheels];
			wheelPositions = new Vector3[towObjectWheels.NumberOfWheels];

			wheelRotationsNext = new Quaternion[towObjectWheels.NumberOfWheels];
		}
		
		/// <summary>
		/// Record the frame if the tow object has been assigned.
		/// </summary>
		/// <param name="time">Current time.</param>
		public override void RecordFrame (float time)
		{
			if (towObject != null)
			{
				base.RecordFrame (time);
				RecordFrameContinuous (time);
			}
		}
		
		public override void SetFrame(float time)
		{

			base.SetFrame(time);

			SetVehicleParamsState(time);
		}

		public override void StopRewind(float time)
        {
            // The tow object restarts any interrupted hook or release from its restored state
            // before the base recorder finishes the rewind.
            towObject.StopRewind();

            base.StopRewind(time);
        }

		/// <summary>
		/// Sets the object's state for the given TowObjectRecord (and its next record) interpolated at certain progress.
		/// </summary>
		/// <param name="record">Record.</param>
		/// <param name="recordNext">Record next.</param>
		/// <param name="interpolationProgress">Interpolation progress.</param>
		protected override void SetObjectState(TowObjectRecord record, TowObjectRecord recordNext, float interpolationProgress)
		{
            // Must precede ReapplyState, whose Busy branch reads jointConnected to decide between
            // reconnecting the joint and setting up the slide.
            towObject.jointConnected = record.jointConnected;

            // When the recorded state differs from the current one, this reparents the object
            // (under the trailer body when hooked, back to its original parent otherwise) before
            // any transform is written.
            towObject.ReapplyState(record.recordedState);

            //Transform position
            bodyRotation.x = record.bodyRotationX;
			bodyRotation.y = record.bodyRotationY;
			bodyRotation.z = record.bodyRotationZ;
			bodyRotation.w = record.bodyRotationW;

			bodyPosition.x = record.bodyPositionX;
			bodyPosition.y = record.bodyPositionY;
            bodyPosition.z = record.bodyPositionZ;

            // Only y is written into wheelPositions, so each restored wheel's local x and z stay
            // zero.
            for (int i = 0; i < wheelRotations.Length; ++i)
            {
                wheelRotations[i].x = record.wheelsRotationsX[i];
                wheelRotations[i].y = record.wheelsRotationsY[i];
                wheelRotations[i].z = record.wheelsRotationsZ[i];
                wheelRotations[i].w = record.wheelsRotationsW[i];

                wheelPositions[i].y = record.wheelsPositionsY[i];
            }
            
            if (recordNext != null)
            {
				//Transform position
				bodyRotationNext.x = recordNext.bodyRotationX;
				bodyRotationNext.y = recordNext.bodyRotationY;
				bodyRotationNext.z = recordNext.bodyRotationZ;
				bodyRotationNext.w = recordNext.bodyRotationW;
	
				bodyPositionNext.x = recordNext.bodyPositionX;
				bodyPositionNext.y = recordNext.bodyPositionY;
	            bodyPositionNext.z = recordNext.bodyPositionZ;

	            for (int i = 0; i < wheelRotations.Length; ++i)
	            {
                    // Lerps from record's height to recordNext's.
                    wheelPositions[i].y = Mathf.Lerp(wheelPositions[i].y, recordNext.wheelsPositionsY[i], interpolationProgress);

                    wheelRotationsNext[i].x = recordNext.wheelsRotationsX[i];
                    wheelRotationsNext[i].y = recordNext.wheelsRotationsY[i];
                    wheelRotationsNext[i].z = recordNext.wheelsRotationsZ[i];
					wheelRotationsNext[i].w = recordNext.wheelsRotationsW[i];
					// Quaternion.Lerp normalizes the blend; at progress 0.25 the wheel turns a
					// quarter of the way to the next record's rotation.
					wheelRotations[i] = Quaternion.Lerp(wheelRotations[i], wheelRotationsNext[i], interpolationProgress);
				}

				// Example: positions (0,0,0) and (4,0,0) at progress 0.5 give (2,0,0).
				bodyPosition = Vector3.Lerp(bodyPosition, bodyPositionNext, interpolationProgress);
	            bodyRotation = Quaternion.Lerp(bodyRotation, bodyRotationNext, interpolationProgress);
            }

            // A hooked object rides on the trailer body as its child, so its recorded world pose
            // is not applied.
            if (record.recordedState != TowedObjectState.Hooked)
            {


                towObject.transform.position = bodyPosition;
                towObject.transform.rotation = bodyRotation;
            }

			// Velocities come from the current record only, without interpolation.
			towObject.GetComponent<Rigidbody>().velocity = new Vector3(record.velocityX, record.velocityY, record.velocityZ);
			towObject.GetComponent<Rigidbody>().angularVelocity = new Vector3(record.angularVelocityX, record.angularVelocityY, record.angularVelocityZ);

			// Hooked records carry no fresh wheel data, so the wheel children are left untouched.
			if (towObject.TowState != TowedObjectState.Hooked)
			{
				for (int i = 0; i < towObjectWheels.NumberOfWheels; ++i)
				{
					towObjectWheels.allWheels[i].transform.GetChild(0).localPosition = wheelPositions[i];
					towObjectWheels.allWheels[i].transform.GetChild(0).localRotation = wheelRotations[i];

				}
			}
		}

        private void SetVehicleParamsState(float time)
        {
        }

		protected override void SetRecordValue(float time, ref TowObjectRecord record)
		{
			// Fills a preallocated buffer record in place from the live tow object.
			record.SetRecordValue(time, towObject);
		}

		private void RecordFrameContinuous(float time)
		{
			
		}
	}
}
