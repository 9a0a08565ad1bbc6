/*
 * Animates a label's integer from its current text to a target over Duration seconds. Modify
 * starts a run, and Set jumps straight to the value.
 */
using UnityEngine;

public class NumberModifier : MonoBehaviour
{
  public UILabel UILabelTarget;
  public float Duration = 2f;
  private float m_num_to = 0f;
  private float m_num_from = 0f;
  private float m_counter = 0f;

  // Use this for initialization
  void Start()
  {
    
  }
  
  // Update is called once per frame
  void Update()
  {
    if( m_num_to != m_num_from )
    {
      m_counter += Time.deltaTime;

      UILabelTarget.text = ( (int)Mathf.Lerp( m_num_from, m_num_to, Mathf.Clamp01( m_counter / Duration ) ) ).ToString();
    }
  }

  public void Modify( int num_to )
  {
    m_num_to = num_to;
    m_num_from = int.Parse( UILabelTarget.text );

    // Gaps under 10 skip the animation by starting the counter at Duration; for example, 95→100
    // shows 100 on the next Update.
    if( Mathf.Abs( m_num_from - m_num_to ) < 10f )
    {
      m_counter = Duration;
    }
    else
    {
      m_counter = 0f;
    }
  }

  public void Set( int num_to )
  {
    m_num_to = m_num_from = num_to;
    UILabelTarget.text = num_to.ToString();
  }
}
