/*
 * Buffs that act on the local victim or the player controller, each with a key and a duration in
 * seconds. On shows a pickup message, in Russian when the system language is Russian, and sets a
 * flag; Off clears it. BuffController decides when each one runs.
 */
using UnityEngine;

public class LockpickBuff : Buff {
	public LockpickBuff () {
		Key = BuffList.Lockpick;
		// Seconds the BuffController timer runs before it calls Off.
		Duration = 45f;
	}

	public override void On () {
		string mes = "You've gained <color=#ffff00ff>lockpick</color>";
		if (Application.systemLanguage == SystemLanguage.Russian) {
			mes = "Вы подобрали <color=#ffff00ff>отмычку</color>";
		}
		CanvasElements.Instance.PickUpMessage.Show (mes);
		// Lockpick, Map and Regen are plain flags on the local Victim; Victim.Update reads Regen
		// to heal instead of draining.
		GameManager.Instance.Victim.Lockpick = true;
	}

	public override void Off () {
		GameManager.Instance.Victim.Lockpick = false;
	}
}

public class MapBuff : Buff {
	public MapBuff () {
		Key = BuffList.Map;
		Duration = 35f;
	}

    public override void On () {
		string mes = "You've gained <color=#0000ffff>map</color>";
		if (Application.systemLanguage == SystemLanguage.Russian) {
			mes = "Вы подобрали <color=#0000ffff>карту</color>";
		}
		CanvasElements.Instance.PickUpMessage.Show (mes);
		GameManager.Instance.Victim.Map = true;
    }

	public override void Off () {
		GameManager.Instance.Victim.Map = false;
	}
}

public class AdrenalineBuff : Buff {
	public AdrenalineBuff () {
		Key = BuffList.Adrenaline;
		Duration = 15f;
	}

	public override void On () {
		string mes = "You've gained <color=#ff6400ff>adrenaline</color>";
		if (Application.systemLanguage == SystemLanguage.Russian) {
			mes = "Вы подобрали <color=#ff6400ff>адреналин</color>";
		}
		CanvasElements.Instance.PickUpMessage.Show (mes);
		// Adrenaline sets the same Running flag as the sprint button, so whichever ends first
		// turns running off.
		Player.Instance.Controller.Running = true;
	}

	public override void Off () {
		Player.Instance.Controller.Running = false;
	}
}

public class RegenBuff : Buff {
	public RegenBuff () {
		Key = BuffList.Regen;
		Duration = 20f;
	}

	public override void On () {
		string mes = "You've gained <color=#00ff00ff>regeneration</color>";
		if (Application.systemLanguage == SystemLanguage.Russian) {
			mes = "Вы подобрали <color=#00ff00ff>регенерацию</color>";
		}
		CanvasElements.Instance.PickUpMessage.Show (mes);
		GameManager.Instance.Victim.Regen = true;
	}

	public override void Off () {
		GameManager.Instance.Victim.Regen = false;
	}
}
