using UnityEngine;

public class FakePlayer : MonoBehaviour {

    private static FakePlayer instance;
    public static FakePlayer Instance
    {
        get { return instance; }
        set { instance = value; }
    }

    float acc;
    public float GetAcc() { return acc; }

	void Start () 
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
	}

	void Update () 
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // The check comes before the add, so acc can reach just under 30.
            if (acc < 20)
                acc += 10;
        }

        if (acc > 0)
            acc -= 5 * Time.deltaTime;

        // Example: acc 10 moves the object up 1 unit per second.
        if (acc > 0)
            transform.position += Vector3.up * acc / 10 * Time.deltaTime;
        else if (transform.position.y > 0)
            transform.position -= Vector3.up * Time.deltaTime;
	}
}
