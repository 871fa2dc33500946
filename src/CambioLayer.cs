/*
 * Switches the scene between two realities whenever the assigned key or the left mouse button is
 * pressed, at most once per cooldown. Each switch flips both layers in the camera's culling mask,
 * alternates which of cambio1 and cambio2 is active and plays the sun or moon animation. It then
 * enables the box colliders of one object list and disables those of the other, and finally raises
 * LayerCambiato for listeners such as ObstacleScript and PlayerScript. Colliders follow cambio1's
 * active state, so the toggle has to happen before them.
 */
using System.Collections.Generic;
using UnityEngine;

public class CambioLayer : MonoBehaviour
{
    // Liste Modulari
    public List<GameObject> firstLayerObjects = new List<GameObject>();
    public List<GameObject> secondLayerObjects = new List<GameObject>();

    [Header("Configurazione Layer")]
    public string layer1 = "Setting1";
    public string layer2 = "Setting2";
    /// <summary>
    /// An odd value shows cambio1 and plays the sun animation on the next switch, and an even value
    /// shows cambio2 and plays the moon; it goes up by one on every switch.
    /// </summary>
    public int conteggio = 1;

    [Header("Input")]
    public KeyCode tastoAssegnato = KeyCode.E;

    [Header("Cooldown")]
    [Tooltip("Tempo di attesa tra una pressione e l'altra in secondi")]
    public float cooldownTime = 0.4f;

    public Camera cameraTarget;

    public GameObject cambio1;
    public GameObject cambio2;

    [Header("Cooldown")]
    public Animation sunAnim;
    public Animation moonAnim;

    private int _layer1Index;
    private int _layer2Index;
    /// <summary>
    /// Time.time before which input is ignored.
    /// </summary>
    private float _nextActionTime = 0f;

    public event System.Action LayerCambiato;

    void Start()
    {
        // Falls back to the camera tagged MainCamera when none is assigned.
        if (cameraTarget == null) cameraTarget = Camera.main;

        _layer1Index = LayerMask.NameToLayer(layer1);
        _layer2Index = LayerMask.NameToLayer(layer2);

        if (_layer1Index == -1 || _layer2Index == -1)
        {
            Debug.LogError("Attenzione! Uno dei nomi dei layer non esiste nelle impostazioni di Unity.");
        }
        // Sets the colliders from cambio1's state as the scene was loaded, without swapping layers
        // or raising the event.
        ChangeLayer();
    }

    void Update()
    {
        // Verifica premendo il tasto assegnato o cliccando col mouse
        if (Input.GetKeyDown(tastoAssegnato) || Input.GetMouseButtonDown(0))
        {
            // Controllo per impedire cambi troppo rapidi
            if (Time.time >= _nextActionTime)
            {
                // Example: a press at 2.0 s with a cooldown of 0.4 blocks any further switch until
                // 2.4 s.
                _nextActionTime = Time.time + cooldownTime;
                EseguiCambio();
                // Has to follow EseguiCambio, because it reads the cambio1 state that EseguiCambio
                // has just set.
                ChangeLayer();
                LayerCambiato?.Invoke();
            }
        }
    }

    void EseguiCambio()
    {
        // Cambio Realtà!
        SwapLayers();
        if ((conteggio % 2) != 0)
        {
            cambio1.SetActive(true);
            cambio2.SetActive(false);
            conteggio++;
            sunAnim.Play();
        }
        else
        {
            cambio1.SetActive(false);
            cambio2.SetActive(true);
            conteggio++;
            moonAnim.Play();
        }
    }



    public void SwapLayers()
    {
        // Il simbolo '^=' è operatore bitwise XOR (Esclusivo)
        // Fa funzionare questo: [Include -> Esclude] oppure [Esclude -> Include] per esattezza dietro le quinte

        cameraTarget.cullingMask ^= (1 << _layer1Index); // Inverti Layer 1
        // Example: if index 8 is visible and index 9 is hidden, the two XORs hide 8 and show 9,
        // and calling again restores both.
        cameraTarget.cullingMask ^= (1 << _layer2Index); // Inverti Layer 2
    }

    void ChangeLayer()
    {
            bool enableFirst = cambio1.activeSelf;

            // Gestisce il primo layer
            foreach (GameObject item in firstLayerObjects)
            {
                if (item != null)
                {
                    BoxCollider2D col = item.GetComponent<BoxCollider2D>();
                    if (col != null) col.enabled = enableFirst;
                }
            }

            // Gestisce il secondo layer (logica opposta)
            foreach (GameObject item in secondLayerObjects)
            {
                if (item != null)
                {
                    BoxCollider2D col = item.GetComponent<BoxCollider2D>();
                    if (col != null) col.enabled = !enableFirst;
                }
            }

    }
}
