/*
 * Overlays a connection message above other panels. Open shows the Container child and stores a
 * status object, and Update copies that object's text into the label every frame, so later changes
 * to the object appear live.
 */
using TMPro;
using UnityEngine;
/// <summary>
///  render the connection status over all other panel
/// </summary>
public class ConnectionScreen:MonoBehaviour
{
    public TextMeshProUGUI displayText;
    GameObject container;
    private ConnectionStatus status=null;
    private void Awake()
    {
        container = transform.Find("Container").gameObject;
    }

    public void Open(ConnectionStatus status)
    {
        this.container.SetActive(true);
        this.status = status;
    }
    
    public void Close()
    {
        this.container.SetActive(false);
    }

    private void Update()
    {
        if (this.status!=null)
        {
            this.displayText.text = status.desription;
        }
    }
}
