using UnityEngine;

public class LTtest : MonoBehaviour
{	
	public float AnimSpeed = 1f;
	public LeanTweenType[] Curves;
	
	private System.Collections.Generic.List<GameObject> _animatedObjs;
	
	private void Start()
	{
		_animatedObjs = new System.Collections.Generic.List<GameObject>();
		foreach (var c in Curves)
		{
			GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
			_animatedObjs.Add(go);
			go.transform.position = new Vector3(5f * _animatedObjs.Count, 0, 0);
			LeanTween.moveZ(go, 10f, AnimSpeed).setEase(c).setLoopClamp();
			
			GameObject textubko = new GameObject("curve name");
			textubko.AddComponent<TextMesh>();
			textubko.transform.SetParent(go.transform);
			textubko.transform.localPosition = new Vector3(0, 2, 0);
			textubko.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
			textubko.GetComponent<TextMesh>().text = c.ToString();
		}

        EncryptionTest();
	}

    private void EncryptionTest()
    {
        int mySecretNumber = 5;
        int anotherNumber = 10;
        int someVariable = 100;
        int someVariable2 = someVariable ^ mySecretNumber;
        Debug.Log("first encrypted value: " + someVariable2);
        int old = someVariable2 ^ mySecretNumber;
        int old2 = someVariable2 ^ anotherNumber;
        Debug.Log("decrypted with first key: " + old);
        Debug.Log("decrypted with second key: " + old2);

    }
}
