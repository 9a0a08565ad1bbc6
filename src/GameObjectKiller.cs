using UnityEngine;

public class GameObjectKiller : MonoBehaviour
{
  private float m_counter = 0f;
  public float LifeTime = 10.0f;

  public delegate void DgtKilled( GameObjectKiller killer );
	public DgtKilled OnKilled;

  // Use this for initialization
  void Start()
  {
    
  }
  
  // Update is called once per frame
  void Update()
  {
    m_counter += Time.deltaTime;
    if( m_counter >= LifeTime )
    {
      // Callback runs before destruction, while the object is still usable.
      if( OnKilled != null )
      {
        OnKilled( this );
      }
      
      // Destroyed once LifeTime seconds of scaled time have passed.
      GameObject.DestroyObject(this.gameObject);
    }
  }
}
