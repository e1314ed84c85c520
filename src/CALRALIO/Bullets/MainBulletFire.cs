/*
 * Bullet with MainBullet behaviour, typed as a fire bullet.
 */
using CALRALIO.Types.BulletTypes;

namespace CALRALIO.Bullets {
  public class MainBulletFire : MainBullet {
    public MainBulletFire() : base() {
      this.SetBulletType(BulletType.FIRE_BULLET);
    }
  }
}
