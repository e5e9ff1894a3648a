/*
 * Command-line front end that prints a new pre-shared key, or encrypts or decrypts the second
 * argument and prints Output, using a third argument as the pre-shared key.
 */
using System;
using CyleBex;

Utils utils = new Utils();
if (args.Length == 1 && args[0] == "pskey")
{
    Console.WriteLine(utils.ByteArrayToString(utils.GeneratePSKey()));
}
else if (args.Length >= 2 && (args[0] == "encrypt" || args[0] == "decrypt"))
{
    utils.Payload = args[1];
    if (args.Length > 2)
    {
        // Without a third argument, pskey keeps whatever value a new Utils gives it.
        utils.pskey = utils.StringToByteArray(args[2]);
    }
    if (args[0] == "encrypt")
    {
        utils.Encrypt();
    }
    else
    {
        utils.Decrypt();
    }
    Console.WriteLine(utils.Output);
}
else
{
    Console.WriteLine("usage: pskey | encrypt TEXT [PSKEY] | decrypt TEXT [PSKEY]");
}
