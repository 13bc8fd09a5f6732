/*
 * Keeps the multiplayer level and career task arrays for the whole session and finds an entry by
 * ID with a linear scan that throws when nothing matches.
 */
using Sniper.Entity;
using Sniper.Entity.Career;
using System;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public Level[] MultiplayerLevels;
    public CareerTask[] SingleplayerLevels;
    public static LevelManager Instance;
    /// <summary>
    /// Instance stays null until Start runs, and DontDestroyOnLoad keeps this object alive across
    /// scene loads.
    /// </summary>
    void Start()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public Level GetMultiplayerLevel(int id)
    {
        for (int i = 0; i < MultiplayerLevels.Length; i++)
        {
            if (MultiplayerLevels[i].ID.Equals(id))
            {
                return MultiplayerLevels[i];
            }
        }
        throw new Exception("Multiplayer level ID " + id + "not found.");
    }

    public CareerTask GetSingleplayerlevel(int id)
    {
        for (int i = 0; i < SingleplayerLevels.Length; i++)
        {
            if (SingleplayerLevels[i].ID.Equals(id))
            {
                return SingleplayerLevels[i];
            }
        }
        throw new Exception("Singleplayer level ID " + id + "not found.");
    }
}
