/*
 * Gives a creature a monster identity. Create builds a fresh MonsterDB.Monster prototype that
 * holds only the given key, caches the sibling Creature and calls its Create.
 */
using UnityEngine;

public class Monster : MonoBehaviour
{	
	//==========================================================================	
	public MonsterDB.Monster	Proto			= null;
	//==========================================================================	
	Creature				m_crt				= null;
	//==========================================================================
	public Creature Crt
	{
		// Null until Create runs.
		get { return m_crt; }
	}
	//==========================================================================	
	public void Create(string key)
	{
		Proto				= new MonsterDB.Monster();
		Proto.Key			= key;
		m_crt				= GetComponent<Creature>();
		m_crt.Create();
	}
	//==========================================================================
	void Update()
	{
	}
}
