/*
 * Runs a vehicle's power-skill button. Create points the button at OnSkillActive, sets the icon
 * and starts a two-second lockout. Update counts the cooldown down, drives the cooldown fill and
 * turns the rotation tweens off after the longest effect lifetime. Each activation uses up a free
 * use if one is left; otherwise it charges CP at a price looked up by the count of paid uses. It
 * then fires the effects on the vehicle's creature or on every creature of another camp, restarts
 * the cooldown and calls Refresh to update the free, spend and shortfall displays.
 */
using AnimationOrTween;
using UnityEngine;

public class VehiclePowerSkill : MonoBehaviour {

    public delegate void DgtCast(VehiclePowerSkill sk);

    public enum TargetPickType {
        None,
        All,

    }

    public static DgtCast OnStaticCast;

    public TargetPickType TargetPick;
    public UISprite UISpriteIcon;
    public Effect[] PrefabEffects;
    public UIButtonMessage UIBtnMsgActive;
    public UISprite UISpriteSkillCD;
    /// <summary>
    /// Seconds left on the cooldown. While it is positive, activation is refused and
    /// UISpriteSkillCD shows the fraction of SkillCD that remains.
    /// </summary>
    private float m_counter_skill_cd;

    public GameObject FreeRoot;
    public UILabel UILabelFree;
    public GameObject SpendRoot;
    public UILabel UILabelSpend;
    public UITweener[] UITweenNotEnoughGP;

    public GameObject LeakRoot;
    public UITweener[] UITweenRotaion;
    /// <summary>
    /// Seconds until the rotation tweens are disabled; an activation sets it to the longest
    /// LifeTime among the effects it fires.
    /// </summary>
    private float m_counter_rot;
    /// <summary>
    /// Counts paid activations only; free uses leave it unchanged, so they never raise the price.
    /// </summary>
    private int m_used_count = 0;

    private Vehicle m_vehicle;
    private VehicleDB.Vehicle m_proto_vehicle;
    
    public void Create(Vehicle vehicle) {
        m_vehicle = vehicle;
        m_proto_vehicle = VehicleDB.Instance.GetVehicle(PlayerInfo.Instance.CurVehicle);
        
        UIBtnMsgActive.target = gameObject;
        UIBtnMsgActive.functionName = "OnSkillActive";

        UISpriteIcon.spriteName = "Skill_" + m_proto_vehicle.Key;
        // With SkillCD at 10, this lockout starts the fill at 0.2 rather than full.
        m_counter_skill_cd = 2.0f;
        Refresh();
    }

    void Update() {
        if (m_counter_skill_cd > 0.0f) {
            m_counter_skill_cd -= Time.deltaTime;
            if (m_counter_skill_cd <= 0.0f) {
                // Clamping to zero lets the fill below reach exactly 0 and makes Refresh run once
                // per cooldown.
                m_counter_skill_cd = 0.0f;
                Refresh();
            }
            UISpriteSkillCD.fillAmount = m_counter_skill_cd / m_proto_vehicle.SkillCD;
        }
        if (m_counter_rot > 0.0f) {
            m_counter_rot -= Time.deltaTime;
            if (m_counter_rot <= 0.0f) {
                foreach (UITweener tw in this.UITweenRotaion) {
                    tw.enabled = false;
                }
            }
        }
    }

    
	private void Refresh() {
        int count = PlayerInfo.Instance.VehicleInfos[m_proto_vehicle.Key].FreeSkillCount;
        FreeRoot.SetActive(count > 0);
        UILabelFree.text = StringHelper.ParseKeyString(Localization.instance.Get("UI_VehicleSkillFree"), count.ToString());
        // When no free uses remain, either SpendRoot (affordable) or LeakRoot (short of CP) is
        // shown, never both.
        SpendRoot.SetActive(count == 0 && !(this.CurSpend > PlayerInfo.Instance.CP));
        UILabelSpend.text = this.CurSpend.ToString();
        LeakRoot.SetActive(count == 0 && this.CurSpend > PlayerInfo.Instance.CP);
        UISpriteSkillCD.fillAmount = 0.0f;
    }

    public int CurSpend {
        get {
            // The price table is indexed by paid uses and clamped to its last entry. With a
            // three-entry table and five paid uses, Min(5, 2) gives index 2, so the last price
            // repeats.
            return VehicleCfg.Inst.VehiclePowerSkillSpend[Mathf.Min(m_used_count, VehicleCfg.Inst.VehiclePowerSkillSpend.Length - 1)];
        }
    }

    public bool CanSkilActive() {
        if (m_counter_skill_cd > 0.0f) {
            return false;
        }
        int count = PlayerInfo.Instance.VehicleInfos[m_proto_vehicle.Key].FreeSkillCount;
        // Free uses allow activation whatever the CP balance.
        if (this.CurSpend > PlayerInfo.Instance.CP && count <= 0) {
            return false;
        }
        return true;
    }

	void OnSkillActive() {
        if (m_counter_skill_cd > 0.0f) {
            return;
        }
        int count = PlayerInfo.Instance.VehicleInfos[m_proto_vehicle.Key].FreeSkillCount;
        if (count > 0) {
            PlayerInfo.Instance.UpdateVehicleFreeSkillCount(m_proto_vehicle.Key, Mathf.Max(0, count - 1));
        } else {
            // Short of CP, the not-enough tweens replay and no cooldown starts.
            if (this.CurSpend > PlayerInfo.Instance.CP) {
                foreach (UITweener tw in this.UITweenNotEnoughGP) {
                    tw.enabled = true;
                    tw.Reset();
                    tw.Play(true);
                }
                return;
            }
            PlayerInfo.Instance.CP -= this.CurSpend;
            m_used_count++;
        }

        m_counter_rot = 0.0f;
        if (this.TargetPick == TargetPickType.None) {
            foreach (Effect effect in this.PrefabEffects) {
                m_counter_rot = Mathf.Max(m_counter_rot, effect.LifeTime);
                // The difficulty multiplier is capped at 5 and stored under the skill's key before
                // each effect fires.
                effect.EffectBias.SetMul("VehiclePowerSkill", Mathf.Min(5f, FightGenerator.Instance.DifficultRate));
                Effect.ActiveGeneral(effect, m_vehicle.Crt, null);
            }
        } else {
            // The All mode scans every Creature under the camera object and applies each effect to
            // those whose Camp differs from the vehicle's.
            Creature[] arrCrts = CameraHandle.Instance.gameObject.GetComponentsInChildren<Creature>();
            foreach (Creature crt in arrCrts) {
                if (crt.Camp != m_vehicle.gameObject.GetComponent<Creature>().Camp) {
                    foreach (Effect effect in this.PrefabEffects) {
                        m_counter_rot = Mathf.Max(m_counter_rot, effect.LifeTime);
                        effect.EffectBias.SetMul("VehiclePowerSkill", Mathf.Min(5f, FightGenerator.Instance.DifficultRate));
                        Effect.ActiveGeneral(effect, m_vehicle.Crt, crt);
                    }
                }
            }
        }
        foreach (UITweener tw in this.UITweenRotaion) {
            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }

        m_counter_skill_cd = m_proto_vehicle.SkillCD;
        // Refresh runs after the charge, so the labels show the new price and the new free count.
        Refresh();

        if (OnStaticCast != null) {
            OnStaticCast(this);
        }
	}


}
