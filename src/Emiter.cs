/*
 * Shows a fixed pool of child objects one at a time, each at a random local offset within
 * ±EmitRange. Start hides every particle. Each time the countdown expires, Update activates the
 * next particle, restarts its UITweeners and UISpriteAnimations, and moves round-robin to the next
 * one.
 */
using UnityEngine;

public class Emiter : MonoBehaviour
{
  public float EmitInterval = 0.5f;
  public Vector2 EmitRange = new Vector2( 50f, 50f );
  public GameObject[] Particles;
  private int m_ptc_index = 0;
  private float m_ptc_counter = 0f;

  // Use this for initialization
  void Start()
  {
    for( int i = 0 ; i < Particles.Length ; i++ )
    {
      Particles[i].SetActive( false );
    }
  }
  
  // Update is called once per frame
  void Update()
  {
    m_ptc_counter -= Time.deltaTime;
    // The counter starts at zero, so the first emit happens on the first frame. Resetting it to
    // EmitInterval, rather than adding to it, drops any overshoot.
    if( m_ptc_counter < 0f )
    {
      m_ptc_counter = EmitInterval;

      Particles[m_ptc_index].SetActive( true );
      float x = Random.Range( -EmitRange.x, EmitRange.x );
      float y = Random.Range( -EmitRange.y, EmitRange.y );
      Particles[m_ptc_index].transform.localPosition = new Vector3( x, y, 0 );

      // auto play
      UITweener[] tweeners = Particles[m_ptc_index].GetComponentsInChildren<UITweener>();
      for( int i = 0 ; i < tweeners.Length ; i++ )
      {
        tweeners[i].enabled = true;
        tweeners[i].Reset();
        tweeners[i].Play( true );
      }

      // auto play
      UISpriteAnimation[] sprites = Particles[m_ptc_index].GetComponentsInChildren<UISpriteAnimation>();
      for( int i = 0 ; i < sprites.Length ; i++ )
      {
        sprites[i].Reset();
        sprites[i].enabled = true;
      }

      m_ptc_index++;
      // Wrapping the index reuses the pool in order; with three particles the sequence is 0, 1, 2,
      // 0.
      if( m_ptc_index == Particles.Length )
      {
        m_ptc_index = 0;
      }
    }
  }
}
