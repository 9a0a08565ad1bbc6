/*
 * Holds description and progress labels; Create ignores its argument and calls Refresh, whose body
 * is empty.
 */
using UnityEngine;

public class UI_Mission : MonoBehaviour
{
	public UILabel UILabelDesc;
	public UILabel UILabelProg;

	public void Create(MissionBase ms)
	{
		Refresh();
	}
	void Update()
	{
	}

	void Refresh()
	{
	}	
}
