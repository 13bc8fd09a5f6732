/*
 * Spawns one cube per easing curve in Curves, loops each along the z axis with that curve and
 * labels it with the curve name, then logs a small XOR round-trip to the console.
 */
using UnityEngine;

public class LTtest : MonoBehaviour
{	
	public float AnimSpeed = 1f;
	public LeanTweenType[] Curves;
	
	private System.Collections.Generic.List<GameObject> _animatedObjs;
	
	private void Start()
	{
		_animatedObjs = new System.Collections.Generic.List<GameObject>();
		foreach (var curve in Curves)
		{
			GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
			_animatedObjs.Add(cube);
			// Count is read after Add, so the first cube sits at x = 5 and the second at x = 10,
			// keeping the curves 5 units apart.
			cube.transform.position = new Vector3(5f * _animatedObjs.Count, 0, 0);
			// Each cube travels to z = 10 over AnimSpeed seconds with its own easing, and
			// setLoopClamp restarts the tween from its start each time it completes.
			LeanTween.moveZ(cube, 10f, AnimSpeed).setEase(curve).setLoopClamp();
			
			GameObject curveLabel = new GameObject("curve name");
			curveLabel.AddComponent<TextMesh>();
			curveLabel.transform.SetParent(cube.transform);
			curveLabel.transform.localPosition = new Vector3(0, 2, 0);
			curveLabel.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
			curveLabel.GetComponent<TextMesh>().text = curve.ToString();
		}

        EncryptionTest();
	}

    private void EncryptionTest()
    {
        int mySecretNumber = 5;
        int anotherNumber = 10;
        int plainValue = 100;
        // XOR with the same key twice returns the input: 100 ^ 5 = 97 and 97 ^ 5 = 100, while 97 ^
        // 10 = 107.
        int encryptedValue = plainValue ^ mySecretNumber;
        Debug.Log("first encrypted value: " + encryptedValue);
        int decryptedWithFirstKey = encryptedValue ^ mySecretNumber;
        int decryptedWithSecondKey = encryptedValue ^ anotherNumber;
        Debug.Log("decrypted with first key: " + decryptedWithFirstKey);
        Debug.Log("decrypted with second key: " + decryptedWithSecondKey);

    }
}
