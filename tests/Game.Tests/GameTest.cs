// Each test starts the program afresh: no objects, time at zero, and a persistent-data folder of its
// own for the save and PlayerPrefs.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected const float Frame = 1f / 30f;
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable(Application.PersistentDataPathVariable, dataPath);
		Loop.Reset();
	}

	public void Dispose()
	{
		servers.ForEach(s => s.Close());
		Loop.Reset();
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	readonly System.Collections.Generic.List<HttpListener> servers = new System.Collections.Generic.List<HttpListener>();

	/// <summary>A server on this machine (a free port, no fixed address) that answers each request with _body
	/// until it is closed (at the test's end at the latest); _url names it.</summary>
	protected HttpListener Serve(string _body, out string _url)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		_url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener http = new HttpListener();
		http.Prefixes.Add(_url);
		http.Start();
		servers.Add(http);
		_url += "server.json";
		AsyncCallback answer = null;
		answer = _result => {
			HttpListenerContext c;
			try { c = http.EndGetContext(_result); } catch (Exception) { return; }
			byte[] bytes = Encoding.UTF8.GetBytes(_body);
			c.Response.OutputStream.Write(bytes, 0, bytes.Length);
			c.Response.Close();
			http.BeginGetContext(answer, null);
		};
		http.BeginGetContext(answer, null);
		return http;
	}

	/// <summary>A key pressed for a frame and let go, as a player would.</summary>
	protected static void Key(KeyCode _key)
	{
		Input.SetKey(_key, true);
		Loop.Step(Frame);
		Input.SetKey(_key, false);
		Loop.Step(Frame);
	}

	protected static void Near(Vector3 _expected, Vector3 _actual, float _tolerance = 1e-3f)
	{
		Assert.True((_expected - _actual).magnitude < _tolerance, "expected " + _expected + ", got " + _actual);
	}

	/// <summary>A scene object: made inactive, given its components and fields, then woken.</summary>
	protected static GameObject Make(string _name, Action<GameObject> _setUp)
	{
		GameObject go = new GameObject(_name);
		go.SetActive(false);
		_setUp(go);
		go.SetActive(true);
		return go;
	}
}
