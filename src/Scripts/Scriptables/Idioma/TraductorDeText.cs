/*
 * Shows a translated key on a UI Text and/or a TextMesh on the same object. The text refreshes in
 * Awake, whenever Traductor announces a language change, and whenever Key is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class TraductorDeText : MonoBehaviour {
	[SerializeField] private Traductor.String key;
	private UnityEngine.UI.Text text;
	private TextMesh textMesh;
	private UnityEngine.UI.Text Text {
		get {
			return !text?
				text = GetComponent<UnityEngine.UI.Text>()
			:	text;
		}
	}

	private TextMesh TextMesh {
		get {
			return !textMesh?
				textMesh = GetComponent<TextMesh>()
			:	textMesh;
		}
	}

	public Traductor.String Key { get => key;
		set{
			key = value;
			AlCambiarIdioma();
		}
	}



	void Awake() {
		Traductor.AlCambiarIdioma.AddListener(AlCambiarIdioma);
		AlCambiarIdioma();
	}

	void OnDestroy() {
		// Unsubscribes so the static event stops calling a destroyed component.
		Traductor.AlCambiarIdioma.RemoveListener(AlCambiarIdioma);
	}

	void AlCambiarIdioma () {
		if(Text) Text.text =  key;
		if(TextMesh) TextMesh.text = key;
	}
}
