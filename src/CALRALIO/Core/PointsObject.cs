namespace CALRALIO.Core
{
    /// <summary>
    /// The player's points (soft currency). The balance lives in the prefs, read on each call, so
    /// it is kept across runs; every change raises OnPointsCountChangeAction.
    /// </summary>
    public class PointsObject
    {
        private const string PointsKey = "POINTS.points";

        private static PointsObject instance;

        public System.Action OnPointsCountChangeAction;

        public static PointsObject GetInstance()
        {
            return instance ?? (instance = new PointsObject());
        }

        public int GetPoints()
        {
            return PrefsObject.GetInstance().GetPref<int>(PointsKey, 0);
        }

        public void AddPoints(int points)
        {
            SetPoints(GetPoints() + points);
        }

        public void ReducePoints(int points)
        {
            SetPoints(GetPoints() - points);
        }

        private void SetPoints(int points)
        {
            PrefsObject.GetInstance().SetPref(PointsKey, points);
            if (OnPointsCountChangeAction != null)
            {
                OnPointsCountChangeAction();
            }
        }
    }
}
