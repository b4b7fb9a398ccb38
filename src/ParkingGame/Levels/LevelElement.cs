using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Levels
{
    /// <summary>
    /// Base of the objects a level is made of. The level's data takes an element's parameters
    /// with SaveElementParameters and gives them back with LoadElementParameters.
    /// </summary>
    public class LevelElement : MonoBehaviour
    {
        protected Dictionary<object, object> elementParameters = new Dictionary<object, object>();

        protected virtual void Awake()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void ElementParametersSaving()
        {
        }

        protected virtual void ElementParametersLoaded()
        {
        }

        public virtual void ResetObjectState()
        {
        }

        public Dictionary<object, object> SaveElementParameters()
        {
            elementParameters = new Dictionary<object, object>();
            ElementParametersSaving();
            return elementParameters;
        }

        public void LoadElementParameters(Dictionary<object, object> parameters)
        {
            elementParameters = parameters;
            ElementParametersLoaded();
        }
    }
}
