/*
 * Tracks hit points for a player object and ignores damage whose sender equals its own player id.
 * Amounts are rounded to whole points. At zero or below, health refills to the maximum and, if
 * respawning is allowed, the object moves to the level's first spawn point.
 */
using UnityEngine;

public class Health : MonoBehaviour {
    public PlayerData playerData;
    public const int maxHealth = 2000;
    public bool CanRespawn = true;
    [SerializeField]
    public int health = maxHealth;

    RelRates relRates;
    // Use this for initialization
    void Awake() {
   }

    public void Damage(int Sender, float amount) {
        if (Sender != playerData.id) {
            health -= Mathf.RoundToInt(amount);
            if (health <= 0) {
                health = maxHealth;
                if (CanRespawn) {
                    Rpc_Respawn();
                } else {
                }
            }
        }
    }

    void Rpc_Respawn() {
        transform.position = GameObject.FindWithTag("LevelControl").GetComponent<LevelController>().multiplayer.SpawnPoints[0].position;
    }

    void OnChangeHealth(int health) {

    }

    public long GetPlayerID() {
        return playerData.id;
    }
}
