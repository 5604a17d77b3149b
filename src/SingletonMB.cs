using UnityEngine;

public class SingletonMB<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            // Found once, active or not; a destroyed instance reads as null and is looked up again.
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>(true);
            }
            return s_Instance;
        }
    }

    public static void SetActive(bool _Active)
    {
        Instance.gameObject.SetActive(_Active);
    }
}
