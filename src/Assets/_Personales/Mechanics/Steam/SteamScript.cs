using Steamworks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SteamScript : MonoBehaviour
{
    public delegate void SteamScriptEvent(string achID, bool unlocked);

    /// <summary>
    /// Se ejecuta cuando se recibe o se guarda el estado de un achievement.
    /// </summary>
    public static event SteamScriptEvent OnAchievementStoredEvent;

    public Achievement_t[] m_Achievements;
    Dictionary<string, Achievement_t> achievementsDic;

    /// <summary>
    /// El ID del juego en Steam.
    /// </summary>
    private CGameID m_GameID;

    private bool m_bRequestedStats;
    private bool m_bStatsValid;
    private bool m_bStoreStats;

    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;
    protected Callback<GameOverlayActivated_t> m_OverlayActivado;

    /// <summary>
    /// Instancia
    /// </summary>
    private static SteamScript instance;

    /// <summary>
    /// Getter de la instancia singleton del script
    /// </summary>
    public static SteamScript Instance
    {
        get { return instance; }
        private set { instance = value; }
    }

    public Dictionary<string, Achievement_t> AchievementsDic
    {
        get { return achievementsDic; }
        private set { achievementsDic = value; }
    }

    private void Awake()
    {
        //SINGLETON
        #region
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        #endregion

        //primero agarramos el id de la partida
        if (SteamManager.Initialized)
            m_GameID = new CGameID(SteamUtils.GetAppID());

        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
        m_OverlayActivado = Callback<GameOverlayActivated_t>.Create(AlActivarOverlay);

        // These need to be reset to get the stats upon an Assembly reload in the editor.
        m_bRequestedStats = false;
        m_bStatsValid = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!SteamManager.Initialized) return;

        if (!m_bRequestedStats)
        {
            // Is Steam Loaded? if no, can't get stats, done
            if (!SteamManager.Initialized)
            {
                m_bRequestedStats = true;
                return;
            }

            // If yes, request our stats
            bool bSuccess = SteamUserStats.RequestCurrentStats();

            // This function should only return false if we weren't logged in, and we already checked that.
            // But handle it being false again anyway, just ask again later.
            m_bRequestedStats = bSuccess;
        }

        if (!m_bStatsValid) return;

        //Store stats in the Steam database if necessary
        if (m_bStoreStats)
        {
            // already set any achievements in UnlockAchievement

            m_bStoreStats = !SteamUserStats.StoreStats();
        }
    }

    /// <summary>
    /// Inicializa el arreglo de achievements con los que se desbloquean efectivamente, y ademas las key es lo mismo que el identificador de steam
    /// </summary>
    /// <param name="achs"></param>
    public void Init(LogroMivoro[] achs)
    {
        m_Achievements = new Achievement_t[achs.Length];
        achievementsDic = new Dictionary<string, Achievement_t>();
        for (int i = 0; i < achs.Length; i++)
        {
            m_Achievements[i] = new Achievement_t(achs[i].serverIDS.Length > (int)Achievements.Plataforma ? achs[i].serverIDS[(int)Achievements.Plataforma] : string.Empty, achs[i].localID, achs[i].titulo, achs[i].descripcion);
            if (!achievementsDic.ContainsKey(m_Achievements[i].m_eAchievementID))
                achievementsDic.Add(m_Achievements[i].m_eAchievementID, m_Achievements[i]);
        }
    }

    public void StoreStats()
    {
        if (!SteamManager.Initialized) return;

        m_bStoreStats = true;
    }

    public void ClearAchievements()
    {
        if (!SteamManager.Initialized) return;
        try
        {
            SteamUserStats.ResetAllStats(true);
            SteamUserStats.RequestCurrentStats();
        }
        catch (Exception)
        {
            Debug.Log("Steam not initialized");
        }
    }

    void AlActivarOverlay(GameOverlayActivated_t evento)
    {
        if (!SteamManager.Initialized) return;
        if (evento.m_bActive > 0)
            MenuPausa.PausarAutomatico();
    }

    public void UnlockAchievement(Achievement_t achievement)
    {
        achievement.m_bAchieved = true;

        try
        {
            // mark it down
            SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());
        }
        catch (Exception)
        {
        }

        // Store stats end of frame
        m_bStoreStats = true;
    }

    public void UnlockAchievement(string achievement)
    {
        if (achievementsDic.ContainsKey(achievement))
        {
            UnlockAchievement(achievementsDic[achievement]);
        }
        else
        {
            Debug.LogWarning("Intentando desbloquear un achievement inexistente");
        }
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized) return;
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("Received stats and achievements from Steam\n");

                m_bStatsValid = true;

                // load achievements
                foreach (Achievement_t achievement in m_Achievements)
                {
                    if (achievement is null)
                        continue;
                    bool ret = SteamUserStats.GetAchievement(achievement.m_eAchievementID.ToString(), out achievement.m_bAchieved);

                    if (ret)
                    {
                        achievement.m_strName = SteamUserStats.GetAchievementDisplayAttribute(achievement.m_eAchievementID.ToString(), "name");
                        achievement.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(achievement.m_eAchievementID.ToString(), "desc");
                        if (OnAchievementStoredEvent != null && achievementsDic.ContainsKey(achievement.m_eAchievementID.ToString()))
                        {
                            OnAchievementStoredEvent(achievementsDic[achievement.m_eAchievementID.ToString()].m_localID, achievement.m_bAchieved);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + achievement.m_eAchievementID +
                                         "\nIs it registered in the Steam Partner site?");
                    }
                }
            }
            else
            {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        // we may have gotten a callback for a different game
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (pCallback.m_nMaxProgress == 0)
            {
                Debug.Log("<color=cyan>Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!</color>");
                if (OnAchievementStoredEvent != null && achievementsDic.ContainsKey(pCallback.m_rgchAchievementName))
                {
                    OnAchievementStoredEvent(achievementsDic[pCallback.m_rgchAchievementName].m_localID, true);
                }
            }
            else
            {
                if (OnAchievementStoredEvent != null)
                {
                    OnAchievementStoredEvent(achievementsDic[pCallback.m_rgchAchievementName].m_localID, false);
                }
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }

    /// <summary>
    /// Logro que tiene las caracteristicas del logro.
    /// </summary>
    public class Achievement_t
    {
        public string m_eAchievementID;
        public string m_strName;
        public string m_strDescription;
        public bool m_bAchieved;
        public string m_localID;

        /// <summary>
        /// Crea un logro que contiene la informacion basica para desbloquearse.
        /// </summary>
        /// <param name="achievementID">Palabra que identifica un logro en Steam</param>
        /// <param name="localID">Palabra que identifica un logro de forma local</param>
        /// <param name="name">Nombre del logro</param>
        /// <param name="desc">Descripción del logro</param>
        public Achievement_t(string achievementID, string localID, string name, string desc)
        {
            m_eAchievementID = achievementID;
            m_localID = localID;
            m_strName = name;
            m_strDescription = desc;
            m_bAchieved = false;
        }
    }
}
