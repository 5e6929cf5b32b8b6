/*
 * Starts this game as host or client over Unity Transport from two UI buttons, using the port
 * field for both. Awake links the buttons to the shared NetworkManager's transport. Each handler
 * disables both buttons while it tries to connect, and turns them back on when the attempt fails.
 * SetStatus reports progress to the console and to the status label.
 */
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Threading.Tasks;

public class NetworkLauncher : MonoBehaviour
{
    [Header("UI Elements")]
    public TMP_InputField ipInputField;
    public Button hostButton;
    public Button clientButton;
    public TMP_Text statusText;

    public ushort port = 7777;

    private UnityTransport transport;

    void Awake()
    {
        // The transport is fetched and the listeners are added only when both the manager and the
        // transport exist. Otherwise the buttons have no handlers.
        if (NetworkManager.Singleton == null)
        {
            Debug.LogError("No NetworkManager found in the scene!");
            return;
        }

        transport = NetworkManager.Singleton.GetComponent<UnityTransport>();
        if (transport == null)
        {
            Debug.LogError("No UnityTransport found on NetworkManager!");
            return;
        }

        hostButton.onClick.AddListener(OnHostPressed);
        clientButton.onClick.AddListener(OnClientPressed);
    }

    void OnHostPressed()
    {
        hostButton.interactable = false;
        clientButton.interactable = false;

        try
        {
            transport.ConnectionData.Address = "0.0.0.0";
            transport.ConnectionData.Port = port;

            // StartHost is called only when the manager is not already listening. The buttons stay
            // disabled in both cases, unless StartHost fails.
            if (!NetworkManager.Singleton.IsListening)
            {
                if (!NetworkManager.Singleton.StartHost())
                {
                    throw new System.Exception("the transport could not start on port " + port);
                }
                SetStatus("Started as Host on port " + port);
            }
        }
        catch (System.Exception e)
        {
            SetStatus("Failed to start host: " + e.Message);
            Debug.LogError(e);
            hostButton.interactable = true;
            clientButton.interactable = true;
        }
    }

    /// <summary>
    /// async void lets the handler wait across frames for a connection without blocking the main
    /// thread.
    /// </summary>
    async void OnClientPressed()
    {
        hostButton.interactable = false;
        clientButton.interactable = false;

        string ip = ipInputField.text.Trim();
        if (string.IsNullOrEmpty(ip))
        {
            SetStatus("Please enter host IP!");
            hostButton.interactable = true;
            clientButton.interactable = true;
            return;
        }

        transport.ConnectionData.Address = ip;
        transport.ConnectionData.Port = port;

        SetStatus("Trying to connect to Host: " + ip);

        bool connected = false;

        // These local functions capture connected, so the callbacks can end the wait loop below.
        void OnConnected(ulong clientId)
        {
            connected = true;
            SetStatus("Connected! ClientID: " + clientId);
        }

        void OnDisconnected(ulong clientId)
        {
            connected = false;
            SetStatus("Cannot connect or disconnected.");
        }

        NetworkManager.Singleton.OnClientConnectedCallback += OnConnected;
        NetworkManager.Singleton.OnClientDisconnectCallback += OnDisconnected;

        NetworkManager.Singleton.StartClient();

        float timeout = 3f;
        float timer = 0f;
        // Gives up after roughly three seconds. The timer adds Time.deltaTime each time the loop
        // resumes after Task.Yield, and the loop exits early once OnConnected sets connected.
        while (timer < timeout && !connected)
        {
            timer += Time.deltaTime;
            await Task.Yield();
        }

        if (!connected)
        {
            SetStatus("Failed to connect to host.");
            // Shuts the client down only if it actually started, so that a later attempt can start
            // cleanly.
            if (NetworkManager.Singleton.IsClient)
            {
                NetworkManager.Singleton.Shutdown();
            }
            hostButton.interactable = true;
            clientButton.interactable = true;
        }

        // Both callbacks are removed whether or not the connection succeeded, so repeated attempts
        // don't stack handlers.
        NetworkManager.Singleton.OnClientConnectedCallback -= OnConnected;
        NetworkManager.Singleton.OnClientDisconnectCallback -= OnDisconnected;
    }

    void SetStatus(string message)
    {
        Debug.Log(message);
        if (statusText != null)
        {
            statusText.text = message;
        }
    }
}
