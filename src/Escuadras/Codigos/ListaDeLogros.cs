using System;
using UnityEngine;
using Object = UnityEngine.Object;


/** @ingroup Achievement
	Contiene la lista o SOLO Logros de Steam o de Xbox, para poder localizar en que plataforma el juego los requieres o no, porque si no da errores
 */
[CreateAssetMenu(fileName = "ListaDeLogros", menuName = "Lista de Logros", order = 1)]
public class ListaDeLogros : ScriptableObject {
    /** La lista de logros que puede crearse y configurarse */
    [DrawerListaLogrosPiola]
    public LogroMivoro[] achievements;
	
	/**
		Si son Logros para Xbox o Steam
	 */
	public Achievements.PlataformaType plataforma;
}
