/*
 * Lists every language asset in Localization as a button node, stacked 100 units apart. The asset
 * name becomes both the node's name and the sprite of child sprites tagged Language. Clicking a
 * node sets the current language from that node's name and then calls ShowAdditive on the world
 * scene.
 */
using UnityEngine;

public class DialogLanguage : DialogBase
{
    public GameObject PrefabNodeLanguage, RootNode;

    public void Create()
    {
        for (int i = 0; i < Localization.instance.languages.Length; i++)
        {
            TextAsset text = Localization.instance.languages[i];
            GameObject node = Common.CreateObject(PrefabNodeLanguage, RootNode);
            node.transform.localPosition = new Vector3(0f, -i * 100, -1);
            node.GetComponentInChildren<UIButtonMessage>().target = gameObject;
            node.GetComponentInChildren<UIButtonMessage>().functionName = "OnClickNode";
            foreach (UISprite sprite in node.GetComponentsInChildren<UISprite>())
            {
                if (sprite.tag == "Language")
                {
                    sprite.spriteName = text.name;
                    sprite.MakePixelPerfect();
                }
            }
            node.name = text.name;
        }
    }

    public override void Update()
    {
        base.Update();
    }

    private void OnClickNode(GameObject btn)
    {
        Localization.instance.currentLanguage = btn.name;
        SceneWorld.Instance.ShowAdditive();
    }
}
