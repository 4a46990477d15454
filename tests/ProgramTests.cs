/*
 * Runs the built program as a child process in a temp folder holding u-boot-orig.bin, then checks
 * the u-boot-nand.bin it writes: a 2048-byte page whose first 24 bytes match a fixed pattern with
 * the page count at offset 8, zeros up to 2048, then the image unchanged. A second run with a
 * smaller image proves the output is replaced.
 */
using System.Diagnostics;
using System.Text;
using Xunit;

namespace myais.Tests;

public class ProgramTests
{
    [Fact]
    public void WritesHeaderPageThenImage_AndRerunReplacesTheOutput()
    {
        string dir = Directory.CreateTempSubdirectory("myais").FullName;
        try
        {
            byte[] image = new byte[4096];
            // A fixed seed gives the same image bytes on every run.
            new Random(1).NextBytes(image);
            File.WriteAllBytes(Path.Combine(dir, "u-boot-orig.bin"), image);

            string output = Run(dir);

            Assert.Contains("Размер: 4096", output);
            // Expected counts are 3 pages for 4096 bytes and 1 for 100, the same value AssertNand
            // checks at header byte 8.
            Assert.Contains("Страниц: 3", output);
            AssertNand(dir, image, pages: 3);

            // A smaller image in the same folder must not leave the first run's tail behind.
            byte[] smaller = new byte[100];
            new Random(2).NextBytes(smaller);
            File.WriteAllBytes(Path.Combine(dir, "u-boot-orig.bin"), smaller);

            Run(dir);

            AssertNand(dir, smaller, pages: 1);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    // Starts the built program as a user does, in the image's folder; input is redirected, so its
    // closing ReadKey throws after the file is written instead of waiting.
    static string Run(string dir)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "myais.dll"))
        {
            WorkingDirectory = dir,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        using var process = Process.Start(start)!;
        // Stderr is drained in the background while stdout is read, so a full error pipe cannot
        // stall the child.
        var error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        error.Wait();
        return output;
    }

    static void AssertNand(string dir, byte[] image, int pages)
    {
        byte[] nand = File.ReadAllBytes(Path.Combine(dir, "u-boot-nand.bin"));
        // The exact length catches a tail left from an earlier, larger output.
        Assert.Equal(2048 + image.Length, nand.Length);
        byte[] header =
        {
            0x00, 0x4C, 0x42, 0x55, 0x00, 0x00, 0x08, 0xC1, (byte)pages, 0, 0, 0,
            2, 0, 0, 0, 1, 0, 0, 0, 0x00, 0x00, 0x08, 0xC1,
        };
        Assert.Equal(header, nand[..24]);
        Assert.All(nand[24..2048], b => Assert.Equal(0, b));
        Assert.Equal(image, nand[2048..]);
    }
}
