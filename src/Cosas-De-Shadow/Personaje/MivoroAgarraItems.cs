/*
 * Lets a character pick up Item objects whose triggers it touches. Items with agarraOnTouch are
 * taken on contact. Others are listed, and Update grabs the nearest grabbable one while the grab
 * input is held and aimed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MivoroAgarraItems : MonoBehaviour {
	public bool AgarrarConBailar;
	public Vector2 direccionAgarrarItem = Vector2.down;
	public float umbralAnguloAgarrar = 10;

	float changuiTiempoAgarrar;

	List<Item> items = new List<Item>();
	ShadowBrawler personaje;

	private bool BotonAgarrar {
		get {
			if (AgarrarConBailar) {
				return personaje.Control.Bailar;
			}
			return personaje.Control.Atacar;
		}
	}
	private bool AnguloAgarrar {
		get {
			if (AgarrarConBailar) {
				return true;
			}
			if (personaje.Control.X == 0 && personaje.Control.Y == 0) {
				return false;
			}
			// The stick must point within umbralAnguloAgarrar degrees of direccionAgarrarItem.
			// With the defaults, input (0.1, -1) is about 5.7 degrees from straight down and
			// passes.
			return Vector2.Angle(direccionAgarrarItem, new Vector2(personaje.Control.X, personaje.Control.Y)) < umbralAnguloAgarrar;
		}
	}

	// Use this for initialization
	void Awake () {
		personaje = GetComponent<ShadowBrawler>();
	}
	
	// Update is called once per frame
	void Update () {
		if(!personaje.Control) { return; }
		// Drops entries whose Item was destroyed while still inside the trigger.
		for (int i = items.Count - 1; i >= 0; i--) {
			if (!items[i]) { items.RemoveAt(i); }
		}
		if (items.Count > 0) {
			if (BotonAgarrar && AnguloAgarrar) { 
				if (changuiTiempoAgarrar > 0) {
					changuiTiempoAgarrar -= Time.deltaTime;
					Agarrar();
					return;
				}
			}
			else {
				// Releasing or mis-aiming the input reopens a 0.75 s window. A successful grab
				// sets it to 0, so the input must be released before another grab.
				changuiTiempoAgarrar = 0.75f;
			}
		}
	}


	void Agarrar() {
		Item item = items[0];
		// An ungrabbable first item starts at infinite distance, so any grabbable item replaces
		// it. If none is grabbable, nothing is grabbed.
		float distancia = item.Agarrable ? Vector3.Distance(item.transform.position, transform.position) : Mathf.Infinity;
		for (int i = 1; i < items.Count; i++) {
			if (items[i].Agarrable) {
				float f = Vector3.Distance(items[i].transform.position, transform.position);
				if (f < distancia) {
					distancia = f;
					item = items[i];
				}
			}
		}
		if (item.Agarrable) {
			changuiTiempoAgarrar = 0;
			item.Agarrar(personaje);
		}
	}

	void OnTriggerEnter2D(Collider2D collision) {
		Item item = collision.GetComponent<Item>();
		if (item) {
			if (item.agarraOnTouch) {
				item.Agarrar(personaje);
				return;
			}
			items.Add(item);
		}
	}
	void OnTriggerExit2D(Collider2D collision) {
		Item item = collision.GetComponent<Item>();
		if (item) {
			items.Remove(item);
		}
	}
}
