using UnityEngine;
using CALRALIO.Humanoid;
using CALRALIO.Types.RotateTaskTypes;
using CALRALIO.Types.MoveTaskTypes;
using CALRALIO.Types.BulletTypes;
using CALRALIO.Types.SpellTypes;

//проклюсы для AI бота:
//- применяет скилы по умолчанию, то есть он самостоятельно определяет когда и как использовать Bullet

namespace CALRALIO.Bot {
	public class BotAI : HumanoidAI {

		/// <summary>
		/// Squared distance limit, so 64 means a range of 8 units.
		/// </summary>
		readonly int shotMaxSqrDist;

		readonly int shotMaxAngle;

		//public

		public BotAI(HumanoidController humanoidController) : base (humanoidController) {

			//максимальные ограничения для стрельбы:

			shotMaxSqrDist = 64;

			shotMaxAngle = 65;
		}

		//дополняем родительские таски
		protected override void UpdateTasks () {

			//ищем ближайший 
			targetInfoHolder = botAiMonitorHumanoids.GetTargetsContainer().GetClosestTarget();

			//MoveTask
			MoveTaskType moveTaskType = MoveTaskType.NONE;

			//если есть атака на бота
			//уклоняемся от атаки:
			if (bulletsContainer.GetAttaksMeBulletInfoHolders().Count > 0 && targetInfoHolder != null) {

				moveTaskType = MoveTaskType.EVADE_BULLET;
			} else if (targetInfoHolder != null) {
				
					// Squared distances: beyond about 12.6 units approach, closer than about 7.7
					// strafe, between the two hold distance.
					if (targetInfoHolder.GetSqrMagnitude() > 160) {
						moveTaskType = MoveTaskType.MOVE_TO_POSITION; //двигаемся к цели
					} else if (targetInfoHolder.GetSqrMagnitude() < 60) {
						moveTaskType = MoveTaskType.STRAFE_CIRCKE_MOVEMENT_KEEP_DISTANCE;
					} else {
						moveTaskType = MoveTaskType.KEEP_DISTANCE;
					} 
				
			} else {
				moveTaskType = MoveTaskType.MOVE_TO_POSITION; //продвигаемся дальше
			}
			
			//RotateTask
			RotateTaskType rotateTaskType = RotateTaskType.NONE;
			
			// Facing the enemy takes priority over the jump check, even mid-jump.
			if (targetInfoHolder != null && targetInfoHolder.GetSqrMagnitude() < 160) {
				
				rotateTaskType = RotateTaskType.ROTATE_TO_ENAMY;

			//пока стоим в прыжке, то смотрим туда куда идем, иначе проблемы с воротами для прыжка:
			} else if (GetHumanoidController().GetAnimator().GetCurrentAnimatorStateInfo (0).IsName ("JumpMode")) {

				rotateTaskType = RotateTaskType.ROTATE_TO_MOVE_POINT;
			} else {
				
				rotateTaskType = RotateTaskType.ROTATE_TO_MOVE_VECTOR;
			}
			
			SetMoveTask(moveTaskType);
			SetRotateTask(rotateTaskType);
		}

		protected override void UseSpell () {

			//наводимся на цель и выстрел производим, только в том случае если бот нацелился на цель
			if (rotateTask != null && rotateTask.GetRotateTaskType() == RotateTaskType.ROTATE_TO_ENAMY) {

				//Spell
				SpellType spellType = SpellType.NONE;

				//определяем спел:

				if (GetHumanoidController().GetHumanoidWeapon().IfHasBullet(SpellType.FIRE_BULLET)) {

					spellType = SpellType.FIRE_BULLET; 

				} else if (GetHumanoidController().GetHumanoidWeapon().IfHasBullet(SpellType.ICE_BULLET)) {

					spellType = SpellType.ICE_BULLET;

				} else if (GetHumanoidController().GetHumanoidWeapon().IfHasBullet(SpellType.POISON_BULLET)) {

					spellType = SpellType.POISON_BULLET;
				}

				//если есть спел и находится в зоне поражения то используем спел

				//бот стреляет только в упор:

				if (spellType != SpellType.NONE) {

					// Both limits must hold: within 65 in angle and under 8 units away.
					if (targetInfoHolder.GetAngle() < shotMaxAngle && targetInfoHolder.GetSqrMagnitude() < shotMaxSqrDist) {

						GetHumanoidController().GetHumanoidWeapon().UseSpell(spellType);
					}
				}
			}
		}
	}
}
