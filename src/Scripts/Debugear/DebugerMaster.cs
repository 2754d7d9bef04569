/*
 * Persistent debug helper that checks three configurable keys every frame and runs one cheat per
 * key. One key creates or destroys a collider-view prefab under the main camera. Another sets the
 * active instant replay to full replay and turns off its autoLimpia flag, but only when that
 * replay exists and is enabled. The third moves the single-player bell position and every monster
 * cage to the first brawler.
 */
using InstantReplay;
using UnityEngine;

public class DebugerMaster : MonoBehaviour
{
    public KeyCode visionRayosCollid = KeyCode.F2;
    public KeyCode facilitarSinglePlayer = KeyCode.F5;
    public KeyCode fullReplay = KeyCode.F3;
    public ShowMeColliderQA camVisionMagic;
    private ShowMeColliderQA camVisionMagicInst;
    void Awake ()
	{
		DontDestroyOnLoad(this.gameObject);
    }

	void Update () 
	{
	    if (Input.GetKeyDown(visionRayosCollid))
	    {
	        VisionRayosCollid();
	    }

	    if (Input.GetKeyDown(facilitarSinglePlayer))
	    {
	        FacilitarSinglePlayer();
	    }

	    if (Input.GetKeyDown(fullReplay))
	    {
	        FullReplay();
	    }
	}

    private void FullReplay()
    {
        if(InstantReplay.InstantReplay.Activa && InstantReplay.InstantReplay.Activa.enabled)
        {
            InstantReplay.InstantReplay.Activa.FullReplay = true;
            InstantReplay.InstantReplay.Activa.autoLimpia = false;
        }
    }

    private void FacilitarSinglePlayer()
    {
        ControlRondaSinglePlayer rondaSinglePlayer = GameObject.FindObjectOfType<ControlRondaSinglePlayer>();
        ShadowBrawler player = ShadowBrawler.Todos.Count > 0 ? ShadowBrawler.Todos[0] : null;
        if (rondaSinglePlayer)
        {
            rondaSinglePlayer.PosCampana = player.Position;
            JaulaMonstruo[] jaulas = GameObject.FindObjectsOfType<JaulaMonstruo>();
            foreach (JaulaMonstruo jaulaMonstruo in jaulas)
            {
                jaulaMonstruo.transform.position = player.Position;
            }
        }
    }
    void VisionRayosCollid()
    {
        // Acts as a toggle: after Destroy, Unity's null check treats the reference as false, so
        // the next press instantiates again.
        if (camVisionMagicInst)
        {
            Destroy(camVisionMagicInst.gameObject);
        }
        else if (camVisionMagic)
        {
            // Parenting to the main camera makes the instance follow the view.
            camVisionMagicInst = Instantiate(camVisionMagic, Camera.main.transform);
        }
    }
}
