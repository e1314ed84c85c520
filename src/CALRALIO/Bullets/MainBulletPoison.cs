/*
 * Bullet with MainBullet behaviour, typed as a poison bullet.
 */
using CALRALIO.Types.BulletTypes;

namespace CALRALIO.Bullets {
  public class MainBulletPoison : MainBullet {
    public MainBulletPoison() : base() {
      this.SetBulletType(BulletType.POISON_BULLET);
    }
  }
}
