/*
 * Base class for the NGUI panels: Initialize flags the panel and runs the subclass hook, and the
 * two getters cache the transform and game object on first use.
 */
using UnityEngine;

namespace CALRALIO.Ngui
{
    public abstract class Panel : MonoBehaviour
    {
        private bool isInitialized;
        private Transform hashTransform;
        private GameObject hashGameObject;

        /// <summary>
        /// Nothing guards against repeat calls, so each call reruns InitializeInherit;
        /// IfInitialized reports only that Initialize has run at least once.
        /// </summary>
        public void Initialize()
        {
            isInitialized = true;
            InitializeInherit();
        }

        protected abstract void InitializeInherit();

        public bool IfInitialized()
        {
            return isInitialized;
        }

        public Transform GetTransform()
        {
            if (null == hashTransform)
            {
                hashTransform = transform;
            }

            return hashTransform;
        }

        public GameObject GetGameObject()
        {
            if (null == hashGameObject)
            {
                hashGameObject = gameObject;
            }

            return hashGameObject;
        }


    }
}
