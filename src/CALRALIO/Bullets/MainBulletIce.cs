/*
 * Bullet with MainBullet behaviour, typed as an ice bullet.
 */
using CALRALIO.Types.BulletTypes;

namespace CALRALIO.Bullets {
  public class MainBulletIce : MainBullet {
    public MainBulletIce() : base() {
      this.SetBulletType(BulletType.ICE_BULLET);
    }
  }
}
