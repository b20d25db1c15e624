/*
 * Moves the circle to y 0 and spawns five copies of the first child button at 2, 22, 42, 62 and 82
 * degrees, on an arc of radius 0.4 times the circle width around the bottom-right screen corner.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewSettingsGUI : MonoBehaviour {
    [SerializeField] private RectTransform _Circle;
	// Use this for initialization
	void Start () {
        _Circle.position = new Vector3(_Circle.position.x, 0f);

        var radius = _Circle.rect.width * .4f;

        var firstButton = GetComponentInChildren<Button>();

        for (int i = 2; i < 90; i += 20)
        {
            var createdButton = Instantiate(firstButton);
            createdButton.transform.SetParent(transform, false);
            createdButton.transform.position = new Vector3(Screen.width- Mathf.Cos(i * Mathf.Deg2Rad) * radius, Mathf.Sin(i * Mathf.Deg2Rad) * radius);
        }
	}
}
