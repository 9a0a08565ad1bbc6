/*
 * Moves a creature on one straight pass: Start puts it at x = 400 or -400 at a random height and
 * aims it at the opposite x, and Update walks it there and destroys it on arrival.
 */
using UnityEngine;

public class AI_FlyBox : AI_Controller {
    public override void Start(){
        base.Start();
        Vector3 pos;
        // Integer Random.Range excludes 2, so this is 0 or 1, an even choice of side.
        pos.x = Random.Range(0, 2) == 0 ? 400 : -400;
        pos.y = Random.Range(-100f, 480f);
        pos.z = 0.0f;

        Vector3 dest;
        dest.x = -pos.x;
        dest.y = Random.Range(-100f, 480f);
        dest.z = 0.0f;

        transform.localPosition = pos;
        Destination = dest;
    }

    void Update()
    {
        if(Pause)
            return;

        if( Vector3.Distance( Destination, transform.localPosition ) > float.Epsilon ){
            if(m_crt.CurState != Creature.State.Moving){
                m_crt.MoveTo(Destination);
            }
        }else{
            DestroyObject(m_crt.gameObject);
        }
    }
}
