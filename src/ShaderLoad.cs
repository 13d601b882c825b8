using UnityEngine;

/// <summary>
/// Loads a material asynchronously and assigns it to this sprite once it arrives.
/// </summary>
public class ShaderLoad : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("ShaderLoad赋值!");
        SpriteRenderer sp = this.GetComponent<SpriteRenderer>();
        Material mat = null;
        // The callback may run after Start has returned, so the material is applied later than the
        // log message that follows.
        Singleton<ResMgr>.Instance.LoadAssetAsync<Material>("Assets/Arts/Materials/SpriteRender.mat", (value) => 
        {
            if(value!=null)
            {
                mat = value;
                // The loaded material has its shader replaced by lookup before use.
                mat.shader = Shader.Find("Sprites/Default");

                sp.material = mat;

                Debug.Log("饼干material加载成功！");

            }
        });

        Debug.Log("Shaderload:");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
