static class Program { static void Main() { UnityEngine.Debug.Log("x"); } }
