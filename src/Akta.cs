/*
 * Groups a RawImage and five TextMeshProUGUI references for one record, with no behaviour of its
 * own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Akta : MonoBehaviour
{
    public RawImage PortertWieznia;
    public TextMeshProUGUI imieINazwisko;
    public TextMeshProUGUI oznaczenie;
    public TextMeshProUGUI alibi;
    public TextMeshProUGUI opis;
    public TextMeshProUGUI listItem;

}
