using UnityEngine;

namespace CALRALIO.Core
{
    /// <summary>
    /// Shared helpers: creating prefab copies under a parent, angles between directions, screen and
    /// world points, enum parsing and the wall-clock time.
    /// </summary>
    public static class CALRALIO_Helper
    {
        private static readonly System.DateTime UnixEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        /// <summary>
        /// A copy of the prefab under the parent (null: the scene root), keeping the prefab's
        /// local position, rotation and scale.
        /// </summary>
        public static Transform Instantiate(Transform prefab, Transform parent)
        {
            return UnityEngine.Object.Instantiate(prefab, parent, false);
        }

        /// <summary>
        /// A copy of the prefab under the parent at the given local position.
        /// </summary>
        public static Transform Instantiate(Transform prefab, Transform parent, Vector3 localPosition)
        {
            return Instantiate(prefab, parent, localPosition, true);
        }

        /// <summary>
        /// A copy of the prefab under the parent, placed at the position taken as local (true) or
        /// as a world position (false).
        /// </summary>
        public static Transform Instantiate(Transform prefab, Transform parent, Vector3 position, bool isLocalPosition)
        {
            Transform copy = Instantiate(prefab, parent);
            if (isLocalPosition)
            {
                copy.localPosition = position;
            }
            else
            {
                copy.position = position;
            }
            return copy;
        }

        /// <summary>
        /// Unsigned angle in degrees (0 to 180) between the direction and the line from one point
        /// to the other.
        /// </summary>
        public static float GetAngleBetweenTwoObjects(Vector3 from, Vector3 direction, Vector3 to)
        {
            return Vector3.Angle(direction, to - from);
        }

        /// <summary>
        /// Direction angle in degrees of the line from a to b in the XY plane, counted from +X
        /// towards +Y.
        /// </summary>
        public static float GetAngleVector2(Vector3 a, Vector3 b)
        {
            return Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// 1 or -1: the sign of the turn from vector a to vector b about the up axis, so that
        /// a.ModifyAngle(angle * side, up) turns a onto b (angle from Vector3.Angle).
        /// </summary>
        public static float GetTurnSideBetweenVectors(Vector3 a, Vector3 b, Vector3 up)
        {
            return Vector3.Dot(Vector3.Cross(a, b), up) < 0f ? -1f : 1f;
        }

        public static Vector3 GetMoveVectorToTarget(Vector3 from, Vector3 to)
        {
            return to - from;
        }

        /// <summary>
        /// Where the ray of the game camera through the screen point meets the ground (the plane
        /// y = 0, so groundLayer is not needed), within maxDistance. False when it does not.
        /// </summary>
        public static bool CameraGetWorldPoint(out Vector3 worldPoint, Vector2 screenPoint, int groundLayer, float maxDistance)
        {
            Ray ray = ObjectReferences.cameraController.GetCamera().ScreenPointToRay(screenPoint);
            worldPoint = Vector3.zero;
            if (ray.direction.y >= 0f)
            {
                return false;
            }
            float distance = -ray.origin.y / ray.direction.y;
            if (distance > maxDistance)
            {
                return false;
            }
            worldPoint = ray.origin + ray.direction * distance;
            return true;
        }

        /// <summary>
        /// The world point as seen by the game camera, in the local space of the NGUI object's
        /// parent (the space of its localPosition).
        /// </summary>
        public static Vector3 NguiWorldToScreenPoint(this GameObject nguiObject, Vector3 worldPosition)
        {
            Vector3 viewportPoint = ObjectReferences.cameraController.GetCamera().WorldToViewportPoint(worldPosition);
            Vector3 nguiWorldPoint = ObjectReferences.nguiCameraController.GetCamera().ViewportToWorldPoint(viewportPoint);
            return nguiObject.transform.parent.InverseTransformPoint(nguiWorldPoint);
        }

        public static float NguiGetHalfWidth(GameObject nguiObject)
        {
            return nguiObject.GetComponent<UIWidget>().width / 2f;
        }

        public static float NguiGetHalfHeight(GameObject nguiObject)
        {
            return nguiObject.GetComponent<UIWidget>().height / 2f;
        }

        /// <summary>
        /// The enum value with the given name; a text that names none throws.
        /// </summary>
        public static T ParseEnum<T>(string value)
        {
            return (T)System.Enum.Parse(typeof(T), value);
        }

        /// <summary>
        /// Wall-clock seconds since 1970 (UTC), so stored times hold across runs.
        /// </summary>
        public static double GetCurrentTimeInS()
        {
            return (System.DateTime.UtcNow - UnixEpoch).TotalSeconds;
        }

        public static bool InArray<T>(T value, params T[] array)
        {
            return System.Array.IndexOf(array, value) >= 0;
        }
    }
}
