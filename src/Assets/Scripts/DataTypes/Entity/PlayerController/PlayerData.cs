 /*
  * Per-player settings, including the sensitivity multiplier that MouseLook applies, plus a link
  * to the sibling PlayerController.
  */
 using UnityEngine;

 public class PlayerData : MonoBehaviour
{
    public long id;
    public bool IsMine;
    public float MouseSensitivity = 1;
    
    [System.NonSerialized]
    public PlayerController playerControl;

    private void Awake()
    {
        playerControl = GetComponent<PlayerController>();
    }
}
