using UnityEngine;
using UnityEngine.UI;


public class RoleSetter : MonoBehaviour
{
    public GameRole role;
    // Start is called before the first frame update
    void Start()
    {
        // Copies the inspector-set role into the shared manager at startup.
        RoleManager.Instance.role = role;
    }

}
