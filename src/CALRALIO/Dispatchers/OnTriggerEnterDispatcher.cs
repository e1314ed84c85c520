using UnityEngine;

namespace CALRALIO.Dispatchers
{
    /// <summary>
    /// Bu script'i bir gameObject'e atarak gameObject'i TouchedBarell GameLayer'ına atarsak istediğimiz bir objenin bu gameObject'e dokunduğunda trigger enter actionı tetiklenmiş olur.
    /// Bu script collider'a ( veya rigidbody'a ) ihtiyaç duyar.
    /// </summary>
    public class OnTriggerEnterDispatcher : MonoBehaviour
    {

        public delegate void TriggerEnterAction(OnTriggerEnterDispatcher _this, Collider other);
        public event TriggerEnterAction OnTriggerEnterAction;

        /// <summary>
        /// Unity calls this when another collider enters this object's trigger collider. A
        /// rigidbody is needed on one of the two.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (OnTriggerEnterAction != null)
            {
                OnTriggerEnterAction(this, other);
            }
        }
    }
}
