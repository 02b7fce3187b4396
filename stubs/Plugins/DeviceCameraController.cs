// Stand-in for the device camera controller used by the QR scan screen; it films the picture given with the console's `camera` command.
using System;
using System.IO;
using StbImageSharp;
using UnityEngine;

public class DeviceCameraController : MonoBehaviour
{
    // The phone's camera: one picture in front of it at a time (RGBA, rows from the top), in a frame
    // the size of the first picture, as a real camera's frame size never changes.
    static byte[] picture;
    static int pictureW, pictureH;
    static string pictureName;

    bool working;
    readonly DeviceCamera webCam;

    DeviceCameraController()
    {
        webCam = new DeviceCamera(this);
    }

    public DeviceCamera dWebCam => webCam;

    // True while the camera runs.
    public bool isPlaying => working && this && gameObject.activeInHierarchy;

    public void StartWork()
    {
        working = true;
    }

    public void StopWork()
    {
        working = false;
    }

    internal override string Describe()
    {
        if (!isPlaying) return "DeviceCamera(off)";
        return picture == null ? "DeviceCamera(no picture)" : "DeviceCamera(" + pictureName + " " + pictureW + "x" + pictureH + ")";
    }

    // The camera's current frame: 0x0 while the camera is off or no picture has been given.
    public class DeviceCamera
    {
        readonly DeviceCameraController owner;

        internal DeviceCamera(DeviceCameraController owner)
        {
            this.owner = owner;
        }

        bool Filming => picture != null && owner.isPlaying;

        public int Width() => Filming ? pictureW : 0;

        public int Height() => Filming ? pictureH : 0;

        // A block of pixels; as in the engine, y counts from the bottom row and the result runs row by row from the bottom.
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            byte[] data = picture;
            int w = pictureW, h = pictureH;
            if (!Filming || x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > w || y + blockHeight > h)
            {
                throw new ArgumentException("Texture rectangle is out of bounds");
            }
            var colors = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                int row = h - 1 - (y + j);
                for (int i = 0; i < blockWidth; i++)
                {
                    int k = (row * w + x + i) * 4;
                    colors[j * blockWidth + i] = new Color(data[k] / 255f, data[k + 1] / 255f, data[k + 2] / 255f, data[k + 3] / 255f);
                }
            }
            return colors;
        }
    }

    // The picture centred in the frame: cut where it is larger, on white where it is smaller.
    static byte[] Place(ImageResult image)
    {
        if (image.Width == pictureW && image.Height == pictureH) return image.Data;
        var frame = new byte[pictureW * pictureH * 4];
        Array.Fill(frame, (byte)255);
        int dx = (pictureW - image.Width) / 2, dy = (pictureH - image.Height) / 2;
        int x0 = Math.Max(0, dx), x1 = Math.Min(pictureW, dx + image.Width);
        for (int y = Math.Max(0, dy); y < Math.Min(pictureH, dy + image.Height); y++)
        {
            Array.Copy(image.Data, ((y - dy) * image.Width + x0 - dx) * 4, frame, (y * pictureW + x0) * 4, (x1 - x0) * 4);
        }
        return frame;
    }

    // camera <png file>: the camera films this picture from now on.
    [ConsoleCommand("camera")]
    static string Film(string[] args)
    {
        if (args.Length != 1) return "camera: usage: camera <png file>";
        string file = args[0];
        ImageResult image;
        try
        {
            image = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
        }
        catch (Exception e)
        {
            return "camera: cannot read " + file + ": " + e.Message;
        }
        if (picture == null)
        {
            pictureW = image.Width;
            pictureH = image.Height;
        }
        picture = Place(image);
        pictureName = Path.GetFileName(file);
        bool anyRunning = false;
        foreach (DeviceCameraController c in FindObjectsOfType<DeviceCameraController>()) anyRunning |= c.isPlaying;
        return anyRunning ? "" : "camera: " + pictureName + " is in front of the camera (the camera is not running)";
    }
}
