/*
 * Holds a static instance field and a delegate for share-complete results.
 */
using UnityEngine;

public class NotifyManager : MonoBehaviour
{
	public static NotifyManager Instance;

  public delegate void DgtShareComplete( bool ret );
  public DgtShareComplete OnShareComplete;
}
