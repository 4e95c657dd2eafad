/*
 * Describes a frame range within one clip, a projection type, and an enabled flag that Enable and
 * Disable toggle.
 */
using System;
using UnityEngine;

public class Location
{
    // enums
    public enum ProjectionType { front, lateral, longitudinal };

	// public variables
	public string clip = string.Empty;
	public int start;
	public int end;
    public bool enabled;
    public ProjectionType type;

    // public methods
    public Location(int start, int end, string type)
    {
        enabled = false;
        this.start = start;
        this.end = end;
        // The match ignores case; any other string, "front" included, leaves type at its default,
        // front.
        if (type.ToLower().Equals("lateral"))
        {
            this.type = ProjectionType.lateral;
        }
        else if (type.ToLower().Equals("longitudinal"))
        {
            this.type = ProjectionType.longitudinal;
        }
    }

    public bool IsVisible(float frame, string clip)
    {
        // The frame is rounded to one decimal and checked against both ends inclusively, e.g.
        // 10.96 rounds to 11.0 and is visible in a range ending at 11. The clip name must match
        // exactly, and clip starts empty.
        double roundedFrame = Math.Round((double)frame, 1);
        if (this.clip == clip && roundedFrame >= start && roundedFrame <= end)
        {
            return true;
        }
        return false;
    }

    public bool IsEnabled()
    {
        return enabled;
    }

    public void Enable()
    {
        enabled = true;
    }

    public void Disable()
    {
        enabled = false;
    }

    public ProjectionType GetProjectionType()
    {
        return type;
    }

    public override string ToString()
    {
        string value = base.ToString() + "\n";
        value += "[start]: " + start.ToString() + "\n";
        value += "[end]: " + end.ToString() + "\n";
        value += "[projection]: " + type.ToString() + "\n";
        return value; 
    }
}
