/*
 * Hunter-side buffs built like the victim ones. Rage doubles attack speed and shows the rage
 * icons. Invise slows walking to 70%, sets the hunter's invisibility state and tints DamageScreen.
 * RangeAttack shows living victims as root targets. Invise and RangeAttack also end early on the
 * hunter's attack or curse attack, then raise onOff so their BuffController hides.
 */
using UnityEngine;

public class BloodlustBuff : Buff {
	public BloodlustBuff () {
		Key = BuffList.Bloodlust;
		Duration = 12f;
	}

	public override void On () {
		string mes = "You've gained <color=#ff6400ff>bloodlust</color>";
		if (Application.systemLanguage == SystemLanguage.Russian) {
			mes = "Вы подобрали <color=#ff6400ff>жажду крови</color>";
		}
		CanvasElements.Instance.PickUpMessage.Show (mes);
		// Bloodlust sets the same Running flag as Adrenaline and the sprint button.
		Player.Instance.Controller.Running = true;
	}

	public override void Off () {
		Player.Instance.Controller.Running = false;
	}
}

public class RageBuff : Buff {
	public RageBuff () {
		Key = BuffList.Rage;
		Duration = 30f;
	}

	public override void On () {
		string mes = "You've gained <color=#ff6400ff>rage</color>";
		if (Application.systemLanguage == SystemLanguage.Russian) {
			mes = "Вы подобрали <color=#ff6400ff>ярость</color>";
		}
		CanvasElements.Instance.PickUpMessage.Show (mes);
		CanvasElements.Instance.AttackIcons.Change (true);
		CanvasElements.Instance.SenceIcons.Change (true);
		// Off undoes this by halving: with AttackSpeed 1, On gives 2 and Off restores 1.
		// CanvasElements also scales the flair cooldown by this value.
		GameManager.Instance.Hunter.AttackSpeed *= 2;
	}

	public override void Off () {
		CanvasElements.Instance.AttackIcons.Change (false);
		CanvasElements.Instance.SenceIcons.Change (false);
		GameManager.Instance.Hunter.AttackSpeed /= 2;
	}
}

public class InviseBuff : Buff {
	/// <summary>
	/// Walk speed saved by On and restored by Off.
	/// </summary>
	private float speed;

	public InviseBuff () {
		Key = BuffList.Invise;
		Duration = 30f;
	}

	public override void On () {
		string mes = "You've gained <color=#ff6400ff>invisibility</color>";
		if (Application.systemLanguage == SystemLanguage.Russian) {
			mes = "Вы подобрали <color=#ff6400ff>невидимость</color>";
		}
		CanvasElements.Instance.PickUpMessage.Show (mes);
		CanvasElements.Instance.DamageScreen.color = new Color (1, 1, 1, 0.5f);
		CanvasElements.Instance.DamageScreen.gameObject.SetActive (true);
		CanvasElements.Instance.DamageScreen.enabled = true;
		speed = Player.Instance.Controller.WalkSpeed;
		Player.Instance.Controller.WalkSpeed *= 0.7f;
		GameManager.Instance.Hunter.ChangeInviseState (true);
		// Subscribing Off means the hunter's first attack ends invisibility early; Off
		// unsubscribes itself.
		GameManager.Instance.Hunter.OnAttack += Off;
	}

	public override void Off () {
		Player.Instance.Controller.WalkSpeed = speed;
		CanvasElements.Instance.DamageScreen.enabled = false;
		GameManager.Instance.Hunter.ChangeInviseState (false);
		GameManager.Instance.Hunter.OnAttack -= Off;
		// Tells the owning BuffController to hide, since this end may come from an attack rather
		// than the timer.
		if (onOff != null) {
			onOff ();
		}
	}
}

public class RangeAttackBuff : Buff {
	public RangeAttackBuff () {
		Key = BuffList.RangeAttack;
		Duration = 30f;
	}

	public override void On () {
		string mes = "You've gained <color=#ff6400ff>root</color>";
		if (Application.systemLanguage == SystemLanguage.Russian) {
			mes = "Вы подобрали <color=#ff6400ff>Остановить жертву</color>";
		}
		CanvasElements.Instance.PickUpMessage.Show (mes);
		// Filter shows a root target for each living victim; the filter's Off hides them again.
		GameManager.Instance.Hunter.filter.Filter();
		GameManager.Instance.Hunter.SenseRootAttack = true;
		GameManager.Instance.Hunter.OnCurseAttack += Off;
	}

	public override void Off () {
		GameManager.Instance.Hunter.SenseRootAttack = false;
		GameManager.Instance.Hunter.OnCurseAttack -= Off;
		GameManager.Instance.Hunter.filter.Off ();
		if (onOff != null) {
			onOff ();
		}
	}
}
