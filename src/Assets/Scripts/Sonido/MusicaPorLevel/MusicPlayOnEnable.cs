/*
 * On enable, either plays the named track through ManagerDeMusica, or stops music when the name is
 * empty. With soloAnunciar, it instead stores the active scene's path in the static scene and
 * calls CheckPlayEscena.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicPlayOnEnable : MonoBehaviour
{
    public bool soloAnunciar;
    [StringAsMusica]public string musica;

    public static string scene;
    private void OnEnable()
    {
        if (!soloAnunciar)
        {
            if (string.IsNullOrEmpty(musica))
                ManagerDeMusica.Stop();
            else ManagerDeMusica.CheckPlayMusica(musica);
        }
        else
        {
            scene = SceneManager.GetActiveScene().path;
            ManagerDeMusica.CheckPlayEscena();
        }
    }
}
