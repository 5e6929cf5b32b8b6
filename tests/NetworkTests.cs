/*
 * Tests for the launcher and the networked player: hosting, the owned player with its camera and
 * starting inventory, owner-authoritative sync, and joining. One test runs a second copy of the
 * game as a dotnet child process that hosts on the same port. This process then joins it over
 * loopback, typing commands into the child's standard input and reading its standard output.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NetworkTests
{
    static string Status => Scene.Get<TMP_Text>("Launcher/Status").text;

    static bool ButtonsEnabled => Scene.Get<Button>("Launcher/HostButton").interactable && Scene.Get<Button>("Launcher/ClientButton").interactable;

    [Fact]
    public void HostingSpawnsTheOwnedPlayerWithItsCameraAndStartingItems()
    {
        Scene.Load();
        // Holding the launcher's port with a listener makes the first host attempt fail. Stopping
        // the listener frees the port, so the second click succeeds.
        var taken = new TcpListener(IPAddress.Any, Scene.Get<NetworkLauncher>("Launcher").port);
        taken.Start();
        Scene.Run("click Launcher/HostButton");
        taken.Stop();
        Assert.StartsWith("Failed to start host", Status);
        Assert.True(ButtonsEnabled);

        Scene.Run("click Launcher/HostButton");

        Assert.Equal("Started as Host on port " + Scene.Get<NetworkLauncher>("Launcher").port, Status);
        Assert.False(Scene.Get<Button>("Launcher/HostButton").interactable || Scene.Get<Button>("Launcher/ClientButton").interactable);
        var player = Scene.Get<PlayerController>("Player(Clone)");
        Assert.True(player.IsOwner);
        Assert.Same(player.transform, Scene.Get<CinemachineCamera>("Player(Clone)/PlayerCamera(Clone)").Follow);
        var slots = Scene.Manager.InventorySlots;
        // The starting items are axes in slots 0 to 3 and four wood in slot 4, with slot 5 empty.
        // The first slot is highlighted and the storage is closed.
        Assert.Equal(new[] { "Axe", "Axe", "Axe", "Axe", "Wood", null }, slots.Take(6).Select(s => s.slotData.itemData?.objectID));
        Assert.Equal(4, slots[4].GetComponentInChildren<InventoryItem>().quantity);
        Assert.Equal(slots[0].selected, slots[0].image.color);
        Assert.False(Scene.Find(Scene.UI + "/Storage").activeSelf);
    }

    [Fact]
    public void ThePlayerSyncsItsTransformAndAnimatorWithOwnerAuthority()
    {
        Scene.Host();

        // Neither sync component is server authoritative, so the owner drives its own transform
        // and animator.
        Assert.False(Scene.Get<ClientNetworkTransform>("Player(Clone)").IsServerAuthoritative());
        Assert.False(Scene.Get<ClientNetworkAnimator>("Player(Clone)").IsServerAuthoritative());
    }

    [Fact]
    public void JoiningWithoutAnIpOrAHostFailsAndEnablesTheButtonsAgain()
    {
        Scene.Load();
        // With an empty IP field, the join fails at once, without a connection attempt.
        Scene.Run("click Launcher/ClientButton");
        Assert.Equal("Please enter host IP!", Status);
        Assert.True(ButtonsEnabled);

        // With no host listening, the disconnect message shows after one frame. The buttons stay
        // disabled through 140 more frames, and within 12 after that the failure message appears
        // and the buttons are re-enabled.
        Scene.Run("type Launcher/IpField 127.0.0.1", "click Launcher/ClientButton", "frames 1");
        Assert.Equal("Cannot connect or disconnected.", Status);
        Scene.Run("frames 140");
        Assert.False(ButtonsEnabled);
        Scene.Run("frames 12");
        Assert.Equal("Failed to connect to host.", Status);
        Assert.True(ButtonsEnabled);
    }

    [Fact]
    public void JoiningAHostGetsClientIdOneAndTheHostSpawnsItsPlayer()
    {
        Scene.Load();
        // The port goes to the child process as an argument, and both of its standard streams are
        // redirected so the test can drive it.
        var start = new ProcessStartInfo("dotnet", "example.dll " + Scene.Get<NetworkLauncher>("Launcher").port)
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using var host = Process.Start(start);
        try
        {
            host.StandardInput.WriteLine("click Launcher/HostButton");
            // The join starts only after the child reports that it is hosting.
            WaitFor(host, "Started as Host");

            Scene.Run("type Launcher/IpField 127.0.0.1", "click Launcher/ClientButton", "frames 10");
            Assert.Equal("Connected! ClientID: 1", Status);

            host.StandardInput.WriteLine("frames 1");
            host.StandardInput.WriteLine("show");
            // On the host, the joined client's player appears at the origin with its inventory,
            // movement and interaction components disabled.
            WaitFor(host, "Player(Clone)  (0.00, 0.00)  PlayerInventory disabled  PlayerMovement disabled  PlayerInteract disabled");
        }
        finally
        {
            // Killing the child in finally stops it even when an assertion fails.
            host.Kill();
        }
    }

    /// <summary>
    /// Reads the process output line by line on a background task until a line contains the text or
    /// the stream ends. The task's result is true only if a matching line was seen. A 60 second
    /// timeout or end of stream fails the test with the message.
    /// </summary>
    static void WaitFor(Process process, string text)
    {
        var found = Task.Run(() =>
        {
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains(text))
            {
            }
            return line != null;
        });
        Assert.True(found.Wait(TimeSpan.FromSeconds(60)) && found.Result, "The host printed no line with: " + text);
    }
}
