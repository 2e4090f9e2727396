namespace NORDEVEX.Authentication
{
	/// <summary>
	/// Server part of the SCRAM mechanism.
	/// </summary>
	public interface ISCRAMServer
	{
		/// <summary>
		/// Accepts a client first message from the client and generates a server first message in response.
		/// </summary>
		/// <param name="clientFirstMessage">Client first message.</param>
		/// <returns>Server first message.</returns>
		/// <exception cref="System.ArgumentException">Thrown when parameters are invalid - this will include the actual exception.</exception>
		/// <exception cref="SCRAMException">Thrown when exceptions occur - this will include the actual exception.</exception>
		string AcceptClientFirst(string clientFirstMessage);

		/// <summary>
		/// Accepts a client final message and generates a server final message in response.
		/// </summary>
		/// <param name="clientFinalMessage">Client final message.</param>
		/// <returns>Server final message.</returns>
		/// <exception cref="System.ArgumentException">Thrown when parameters are invalid - this will include the actual exception.</exception>
		/// <exception cref="SCRAMException">Thrown when exceptions occur - this will include the actual exception.</exception>
		string AcceptClientFinal(string clientFinalMessage);
	}
}
