/*
 * Combines two separate trials. Click links a BoxitClient and, once linked, logs the paths
 * directly under the sandbox root. TestMe chains two nested coroutines ten times. Link and
 * metadata results arrive through callbacks that carry the request id the call returned.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Boxit;
using DalreLor.MyCiv;

public class TestCoroutine : MonoBehaviour
{
    public float timeleft;
    public int index;
    public BoxitClient client;
    public float updateInterval = 0.1F;

    public void Click()
    {
        Debug.Log("IsActive and enabled : "+client.isActiveAndEnabled);
        Debug.Log("IsLinked : " + client.IsLinked);

        // Link is only requested when the client is not yet linked, so clicks after a successful
        // link only log status.
        if (!client.IsLinked)
        {
            long id = client.Link(DropBoxLink_Success, DropBoxLink_Failure);
            Debug.Log("id : " + id);
        }
    }

    private void DropBoxLink_Success(long requestId, oAuthToken token)
    {
        Debug.Log("Link Success : " + token.Token);
        client.GetMetaData(ROOT.Sandbox, string.Empty, DropBoxFolder_Success, DropBoxFolder_Failure, 1000);
    }

    private void DropBoxFolder_Success(long requestId, MetaData metaData)
    {
        // A null or empty Contents list logs nothing.
        if (metaData.Contents != null && metaData.Contents.Count > 0)
        {
            for (int i = 0; i < metaData.Contents.Count; i++)
            {
                MetaData subItem = metaData.Contents[i];
                Debug.Log(subItem.Path);
            }
        }
    }

    private void DropBoxFolder_Failure(long requestId, string error)
    {
        
    }

    private void DropBoxLink_Failure(long requestId, string error)
    {
        
        Debug.Log("Link Failure : " + error);
    }


    IEnumerator TestMe ()
    {
        Debug.Log("TestMe");
        int t = 0;
        while (t<10)
        {
            // Yielding an IEnumerator runs it as a nested coroutine and waits for it to finish.
            // Each pass therefore takes about five seconds plus a frame, or around fifty seconds
            // for all ten.
            yield return DoWait(t);
            yield return DoSomeTasks(t);
            t++;
        }

        Debug.Log("End TestMe");
    }

    void Start()
    {
        timeleft = updateInterval;
    }

    // Update is called once per frame
    void Update()
    {
        // timeleft is reset to updateInterval rather than increased by it, so index rises at most
        // once per frame. With a 0.1 s interval and 0.25 s frames, it grows 4 times a second, not
        // 10.
        timeleft -= Time.deltaTime;
        if (timeleft <= 0)
        {
            index++;
            timeleft = updateInterval;
        }
    }

    IEnumerator DoWait(int i)
    {
        Debug.Log("Before wait 5 seconds : "+i.ToString());
        float start = Time.time;
        float end = Time.time + 5;
        // start is reused as the current time and rechecked after each end of frame until five
        // seconds have passed.
        while(start<end)
        {
            start = Time.time;
            yield return new WaitForEndOfFrame();            
        }
        Debug.Log("After wait 5 seconds : " + i.ToString());
    }

    IEnumerator DoSomeTasks(int i)
    {
        Debug.Log("Task Start "+i.ToString());        
        yield return new WaitForEndOfFrame();
        Debug.Log("Task End " + i.ToString());
    }
}
