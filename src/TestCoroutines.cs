using System.Collections;
using UnityEngine;

/// <summary>
/// This is a test script used to test our assumptions about how Unity Coroutines worked.  It
/// is not a useful script in the context of the game.
/// </summary>
public class TestCoroutines : MonoBehaviour 
{
	void Start () 
    {
        Coroutine co = StartCoroutine(DoSomething());
        // Both waiters yield on the same Coroutine, testing whether one coroutine can be awaited
        // by two others.
        StartCoroutine(Wait0(co));
        StartCoroutine(Wait1(co));
	}

    IEnumerator Wait0(YieldInstruction co)
    {
        yield return co;
        print("Wait0 wait done");
    }

    IEnumerator Wait1(YieldInstruction co)
    {
        yield return co;
        print("Wait1 wait done");
    }

    IEnumerator DoSomething()
    {
        print("Doing something");
        yield return new WaitForSeconds(1.5f);
    }
}

/// <summary>
/// This is a second test script used to test if we could semantically work around the
/// need to use a StoppableCoroutine (seemingly needless) class.
/// </summary>
public class TestCoroutines2 : MonoBehaviour
{
    IEnumerator Start()
    {
        print("TestCoroutines2 Starting");
        
        // The string overload is used because StopCoroutine by name only stops coroutines started
        // by name.
        StartCoroutine("LaunchDoSomething");
        yield return new WaitForSeconds(0.5f);
        
        // This stops only LaunchDoSomething; the nested DoSomething it started keeps running, so
        // "Do Something done" is never printed.
        StopCoroutine("LaunchDoSomething");

        print("StopCoroutine done");
    }

    IEnumerator LaunchDoSomething()
    {
        // The nested coroutine is also started by name, with 2f as its single argument.
        yield return StartCoroutine("DoSomething", 2f);
        print("Do Something done");
    }

    IEnumerator DoSomething(float someParameter)
    {
        int i = 0;
        while (i < 5)
        {
            print("DoSomething Loop");
            yield return new WaitForSeconds(0.5f);
            i++;
        }
    }
}

/// <summary>
/// This was a helper script to create a functional object-oriented "stoppable coroutine" class.
/// This was created as an object-oriented wrapper because we couldn't get the StopCoroutine command
/// to function properly.  This can theoretically be deleted.
/// </summary>
internal class StoppableCoroutine : System.Collections.IEnumerator 
{
    // use the "stop" variable to signal remote stops
    public bool stop = false;
    private bool done = false;

    private readonly IEnumerator enumerator;
    public readonly Coroutine coroutine;

    public StoppableCoroutine(MonoBehaviour behaviour, IEnumerator enumerator)
    {
        this.enumerator = enumerator;
        // StartCoroutine takes this wrapper rather than the inner enumerator, so stop and done are
        // checked before every step.
        coroutine = behaviour.StartCoroutine(this);
    }

    public object Current
    {
        get { return enumerator.Current; }
    }

    public bool MoveNext()
    {
        if (stop || done)
        {
            return false;
        }

        if (!enumerator.MoveNext())
        {
            // Once done is set, the inner enumerator is never advanced again, even after Reset.
            done = true;
            return false;
        }

        return true;
    }

    public void Reset()
    {
        enumerator.Reset();
    }

    /// <summary>
    /// The implicit conversion lets the wrapper be yielded wherever a Coroutine is expected.
    /// </summary>
    public static implicit operator YieldInstruction(StoppableCoroutine self)
    {
        return self == null ? null : self.coroutine;
    }
}
