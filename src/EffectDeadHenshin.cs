/*
 * When the owning creature dies, creates an instance of PrefabAngrier under the camera handle at
 * the dead creature's position. It spawns at once when Delay is 0, or else after Delay seconds
 * counted down in Update.
 */
using UnityEngine;

public class EffectDeadHenshin : Effect
{
    public GameObject PrefabAngrier;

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
        // A counter of 0 or below means no spawn is pending; OnDead arms it.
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
        // Example: Delay 1.5 arms the counter, and Spawn runs on the first frame the counter
        // reaches 0 or below.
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
        GameObject obj = Common.CreateObject(PrefabAngrier, CameraHandle.Instance.gameObject);
        obj.transform.localPosition = m_crt.transform.localPosition;
        obj.GetComponent<Creature>().Create();
    }
}
