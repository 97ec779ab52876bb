using UnityEngine;

public class test : MonoBehaviour
{
    void Awake()
    {
        
    }

    // Start is called before the first frame update
    void Start()
    {
        // Logs this object's tag once on start.
        print(gameObject.tag);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void FixedUpdate()
    {

    }
}
