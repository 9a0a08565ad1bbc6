/*
 * When the owning creature dies, spawns a random creature type that the player has unlocked, at
 * the dead creature's position, either at once or after Delay seconds. Spawn first checks that at
 * least one HenshinType name is a key in PlayerInfo's UnlockMonsterInfos. It then draws enum
 * values uniformly until it hits an unlocked one and loads the prefab from Resources under
 * Creature/ with that name. If nothing is unlocked, no creature is spawned.
 */
using UnityEngine;

public class EffectDeadHenshinRandom : Effect
{
    /// <summary>
    /// Member names serve both as unlock keys and as prefab names, since Spawn uses ToString for
    /// both. Spawn casts a random index from 0 to N-1 back to this enum, which relies on the
    /// members keeping their default consecutive values.
    /// </summary>
    public enum HenshinType
    {
        Bomber01,
        Bomber02,
        Bomber03,
        Dancer01,
        Dancer02,
        Dancer03,
        Doctor01,
        Doctor02,
        Doctor03,
        Mage01,
        Mage02,
        Mage03,
        Runner01,
        Runner02,
        Runner03,
        Shieldman01,
        Shieldman02,
        Shieldman03,
        Swordman01,
        Swordman02,
        Swordman03,
        Titan01,
        Titan02,
        Titan03,

        Staler02,
        Staler03,

        Reliver02,
        Reliver03,

        ShieldWall02,
        ShieldWall03,

        Splider02,
        Splider03,
        Splider01,
    }

    public float Delay = 0;

    Creature m_crt;

    float m_delay_counter;

    void Start()
    {
        m_crt = GetComponent<Creature>();
        m_crt.OnDead += OnDead;
    }

    void Destroy()
    {
        m_crt.OnDead -= OnDead;
    }

    void Update()
    {
        if (m_delay_counter > 0)
        {
            m_delay_counter -= Time.deltaTime;
            if (m_delay_counter <= 0)
            {
                Spawn();
            }
        }
    }

    void OnDead(Creature crt)
    {
        if (Delay == 0)
        {
            Spawn();
        }
        else
        {
            m_delay_counter = Delay;
        }
    }

    void Spawn()
    {
        // length is the member count; the integer Random.Range excludes its upper bound, so each
        // draw covers 0..length-1.
        int length = System.Enum.GetValues(typeof(HenshinType)).Length;
        string str = string.Empty;
        bool anyUnlocked = false;
        foreach (HenshinType t in System.Enum.GetValues(typeof(HenshinType)))
        {
            if (PlayerInfo.Instance.UnlockMonsterInfos.ContainsKey(t.ToString()))
            {
                anyUnlocked = true;
                break;
            }
        }
        if (!anyUnlocked)
        {
            return;
        }
        // Loops until an unlocked type is drawn; at least one is unlocked by this point.
        while (str == string.Empty)
        {
            HenshinType type = (HenshinType)Random.Range(0, length);

            if (PlayerInfo.Instance.UnlockMonsterInfos.ContainsKey(type.ToString()))
            {
                str = type.ToString();
                break;
            }
        }
        // Example: drawing Mage02 loads the Resources path Creature/Mage02.
        GameObject prefab = (GameObject)Resources.Load("Creature/" + str);

        GameObject obj = Common.CreateObject(prefab, CameraHandle.Instance.gameObject);
        obj.transform.localPosition = m_crt.transform.localPosition;
        obj.GetComponent<Creature>().Create();
    }
}
