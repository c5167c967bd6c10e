/*
 * Models one hexagonal cell of a link puzzle. Each of six directions holds an optional neighbor
 * reference and a link flag, and the set flags are drawn as rotated copies of a prefab inside a
 * container. The neighbors must be wired with SetNeighbors before links are set, because the
 * corrected setters clear any link that points at an empty slot. Rotate shifts the flags one slot
 * and turns the container by 60 degrees, while UpdateLinks rebuilds the images from the flags and
 * straightens the container again. Two cells count as connected only when each holds a link toward
 * the other.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BeGoodCell : MonoBehaviour
{
    /// <summary>
    /// Values run clockwise from RightUp and index both the neighbors and links arrays. Opposite
    /// directions differ by 3.
    /// </summary>
    public enum HexaDir
    {
        RightUp = 0,
        RightDown = 1,
        Down = 2,
        LeftDown = 3,
        LeftUp = 4,
        Up = 5,
        // Aliases for the names BeAGoodCitizen's grid wiring uses; same values, same geometry.
        RightTop = RightUp, RightBottom = RightDown, LeftBottom = Down, RightMiddle = LeftDown, Middle = LeftUp, LeftTop = Up
    }

    [SerializeField]
    private RectTransform linksContainer;

    [SerializeField]
    private GameObject activeLinkPrefab;

    private event BeAGoodCellSelected onSelected;

    private bool alwaysActive = false;
    private bool active = false;

    /// <summary>
    /// Starts with six null slots, so until SetNeighbors runs every corrected link is cleared.
    /// </summary>
    private BeGoodCell[] neighbors = new BeGoodCell[6];

    private List<GameObject> linksImages = new List<GameObject>();
    private bool[] links = new bool[6];

    public delegate void BeAGoodCellSelected();

    public event BeAGoodCellSelected OnSelected
    {
        add
        {
            onSelected += value;
        }
        remove
        {
            onSelected -= value;
        }
    }

    public bool AlwaysActive
    {
        get
        {
            return alwaysActive;
        }
        set
        {
            alwaysActive = value;
            UpdateActive();
        }
    }

    public bool Active
    {
        get
        {
            return active || alwaysActive;
        }
        set
        {
            active = value;
            UpdateActive();
        }
    }

    /// <summary>
    /// Keeps the caller's array itself rather than a copy, so clearing links toward missing
    /// neighbors also changes that array. It expects one entry per direction.
    /// </summary>
    public void SetLinsk(bool[] links, bool corrected = true)
    {
        this.links = links;
        if (corrected)
        {
            for (int i = 0; i < links.Length; i++)
            {
                if (neighbors[i] == null)
                {
                    this.links[i] = false;
                }
            }
        }

        UpdateLinks();
    }

    private void UpdateActive()
    {
        bool isActive = alwaysActive || active;

        // Recolors every Image on this object and below it: white when inactive, the fixed
        // highlight colour when either flag is set.
        Image[] images = GetComponentsInChildren<Image>();

        foreach (Image image in images)
        {
            Color color = Color.white;

            if (isActive)
            {
                ColorUtility.TryParseHtmlString("#EA7B9DFF", out color);
            }

            image.color = color;
        }
    }

    public bool IsActive()
    {
        return alwaysActive || active;
    }

    public void SetLink(HexaDir dir, bool active, bool corrected = true)
    {
        if (transform.GetSiblingIndex() == GetComponentInParent<Transform>().childCount - 1)
        {
            Debug.Log("Trying to connect to dir " + dir + " corrected: " + corrected, this);
        }
        // The flag is set first and then cleared if corrected is true and no neighbor lies that
        // way, so a corrected link never points at an empty slot.
        links[(int)dir] = active;
        if (corrected && neighbors[(int)dir] == null)
        {
            links[(int)dir] = false;
        }

        UpdateLinks();
    }

    /// <summary>
    /// Scans forward from index modulo six, wrapping from Up back to RightUp, and returns the first
    /// direction that has a neighbor. For example, index 8 starts at Down (2), and if only LeftDown
    /// has a neighbor the result is LeftDown. The index must be non-negative, and at least one
    /// neighbor must exist for the loop to end.
    /// </summary>
    public HexaDir GetFirstNeighborFrom(int index)
    {
        int i = index % links.Length;
        bool found = false;
        HexaDir currentDir = HexaDir.RightUp;

        while (!found)
        {
            if (neighbors[i] != null)
            {
                found = true;
                currentDir = (HexaDir)i;
            }

            i++;
            i %= links.Length;
        }

        return currentDir;
    }

    private void UpdateLinks()
    {
        foreach (GameObject image in linksImages)
        {
            Destroy(image);
        }

        // Rotations per direction are fixed against the prefab's own orientation: 0 for Down,
        // steps of 60 degrees, 180 for Up. The links already hold any turns, so the container is
        // set straight again.
        linksContainer.localRotation = Quaternion.identity;
        // RightUp maps to 120 and RightDown to 60, so a clockwise Rotate, which moves a RightUp
        // flag to RightDown, lowers the drawn angle by the same 60 degrees that RotateImage turns
        // the container.
        if (links[0])
        {
            CreateLinkImage(120);
        }
        if (links[1])
        {
            CreateLinkImage(60);
        }
        if (links[2])
        {
            CreateLinkImage(0);
        }
        if (links[3])
        {
            CreateLinkImage(-60);
        }
        if (links[4])
        {
            CreateLinkImage(-120);
        }
        if (links[5])
        {
            CreateLinkImage(180);
        }
    }

    private void CreateLinkImage(Vector3 position)
    {
        GameObject image = Instantiate(activeLinkPrefab, linksContainer.transform);
        image.transform.localPosition = position;
        linksImages.Add(image);
    }

    private void CreateLinkImage(float rotation)
    {
        GameObject image = Instantiate(activeLinkPrefab, linksContainer.transform);
        image.transform.localPosition = new Vector3(0, 0, 0);
        image.transform.localRotation = Quaternion.Euler(0, 0, rotation);
        linksImages.Add(image);
    }

    public bool HasLink(HexaDir dir)
    {
        return links[(int)dir];
    }

    public bool HasLink(int dir)
    {
        return links[dir];
    }

    public void SetNeighbors(BeGoodCell[] neighbors)
    {
        this.neighbors = neighbors;
    }

    /// <summary>
    /// Returns a shallow copy, so callers can edit the array without changing this cell's
    /// neighbors.
    /// </summary>
    public BeGoodCell[] GetNeighbors()
    {
        return (BeGoodCell[])this.neighbors.Clone();
    }

    public BeGoodCell GetNeighbor(HexaDir dir)
    {
        return neighbors[(int)dir];
    }

    /// <summary>
    /// index follows the foreach position, so each neighbor is tested in the direction it occupies.
    /// </summary>
    public IList<BeGoodCell> GetConnectedNeighbors()
    {
        List<BeGoodCell> connectedNeighbors = new List<BeGoodCell>();

        int index = 0;

        foreach (BeGoodCell n in neighbors)
        {
            if (n != null && ConnectsWith((HexaDir)index, n))
            {
                connectedNeighbors.Add(n);
            }

            index++;
        }

        return connectedNeighbors;
    }

    /// <summary>
    /// The opposite direction is (d + 3) % 6: RightUp (0) pairs with LeftDown (3), and Down (2)
    /// pairs with Up (5). cell must not be null.
    /// </summary>
    public bool ConnectsWith(HexaDir relativePosition, BeGoodCell cell)
    {
        return links[(int)relativePosition] && cell.HasLink((((int)relativePosition + links.Length / 2) % links.Length));
    }

    /// <summary>
    /// The neighbor in dir must exist. Either side's link is still cleared by the corrected flag if
    /// that side has no neighbor in that direction.
    /// </summary>
    public void ConnectEachOther(HexaDir dir)
    {
        SetLink(dir, true, true);
        GetNeighbor(dir).SetLink((HexaDir)((((int)dir + links.Length / 2) % links.Length)), true, true);
    }

    /// <summary>
    /// Finds other by reference among the slots and links both ways. It does nothing when other is
    /// not a neighbor.
    /// </summary>
    public void ConnectEachOtherIfNeighbors(BeGoodCell other)
    {
        int index = -1;
        for (int i = 0; i < neighbors.Length; i++)
        {
            if (GetNeighbor((HexaDir)i) == other)
            {
                index = i;
                break;
            }
        }

        if (index >= 0)
        {
            HexaDir dir = (HexaDir)index;
            SetLink(dir, true, true);
            GetNeighbor(dir).SetLink((HexaDir)((((int)dir + links.Length / 2) % links.Length)), true, true);
        }
    }

    /// <summary>
    /// Turns before raising the event, so handlers see the new links. A handler must be attached,
    /// because the event is invoked directly.
    /// </summary>
    public void Select()
    {
        Rotate(true);
        onSelected();
    }

    /// <summary>
    /// Clockwise moves each flag to the next index and Up's flag to RightUp, so a single RightUp
    /// link becomes RightDown. Counterclockwise shifts the other way. The flags are not checked
    /// against neighbors here, and the images are not rebuilt; the container turns instead.
    /// </summary>
    public void Rotate(bool clockwise = true)
    {
        bool[] links = new bool[this.links.Length];
        if (clockwise)
        {
            links[0] = this.links[this.links.Length - 1];
            for (int i = 0; i < this.links.Length - 1; i++)
            {
                links[i + 1] = this.links[i];
            }
        }
        else
        {
            links[links.Length - 1] = this.links[0];
            for (int i = links.Length - 2; i >= 0; i--)
            {
                links[i] = this.links[i + 1];
            }
        }
        this.links = links;
        RotateImage(clockwise);
    }

    private void RotateImage(bool clockwise)
    {
        // A negative angle about the z axis turns the container clockwise on screen, matching the
        // clockwise flag shift.
        linksContainer.Rotate(Vector3.forward, (!clockwise) ? 60 : -60);
    }
}
