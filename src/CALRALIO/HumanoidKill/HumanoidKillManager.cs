/*
 * While isEnable is set, each physics step checks whether no bullet controllers exist and the
 * timer is ready. When both hold, it fires a fire bullet from a fixed point at the humanoid
 * closest to that point and rearms the timer for two seconds.
 */
using CALRALIO.Bullets;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Types.BulletTypes;
using UnityEngine;

namespace CALRALIO.HumanoidKill
{
  public class HumanoidKillManager : MonoBehaviour
  {
    private BulletsManager bulletsManager;
    private CALRALIO_Timer bulletCreateTimer;

    private bool isEnable;

    void Awake()
    {
      ObjectReferences.humanoidKillManager = this;
      // The first shot can happen no earlier than 0.1 seconds after Awake. Every shot after that
      // waits 2 seconds.
      bulletCreateTimer = new CALRALIO_Timer().Wait(0.1f);
    }

    void Start()
    {
      bulletsManager = ObjectReferences.bulletsManager;
    }

    void FixedUpdate()
    {
      // Any live bullet controller blocks firing, so a new bullet is created only after every
      // bullet is gone and the timer has run out.
      if (!isEnable || ObjectReferences.bulletsManagerSettings.GetBulletControllers().Count > 0 ||
          !bulletCreateTimer.IfReady())
      {
        return;
      }

      bulletCreateTimer.Wait(2);

      Vector3 kamera_pozitsiyasi = new Vector3(0, 0.5f, 32.8f);

      kamera_pozitsiyasi = new Vector3(5.91f, 1.29f, 37.52f);

      HumanoidController humanoidController = ObjectReferences.humanoidManagerSettings.FindClosestHumanoid(kamera_pozitsiyasi);

      CreateBullet(kamera_pozitsiyasi, humanoidController, BulletType.FIRE_BULLET);
    }

    public void CreateBullet(Vector3 position, HumanoidController humanoidController, BulletType bulletType)
    {
      // The bullet starts at the given position with a zero vector argument and heads at the given
      // humanoid controller.
      bulletsManager.CreateBullet(null, bulletType, humanoidController, position, new Vector3(0, 0, 0), 1);
    }
  }
}
