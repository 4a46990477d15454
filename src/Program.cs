using System;
using System.IO;

namespace myais
{
    /// <summary>
    /// Writes a one-page NAND header followed by the unchanged input image.
    /// </summary>
    class Program
    {
        public static void Main(string[] args) 
        {
            
            byte[] b_buf = new byte[2048]; // буфер заголовка (для записи в файл)

            int block_number = 2;       // номер блока первой страницы (бут-блок), (адрес 0x20000)
            int page_number = 1;        // номер первой странички бута (2048)

            FileStream fs_nand = new FileStream("u-boot-orig.bin",FileMode.Open,FileAccess.Read);       // вход. файл.
            FileInfo nand_inf = new FileInfo("u-boot-nand.bin");        // инфo выход. файла
            FileStream fs_nand_out = nand_inf.Create();                 // открываем выход. файл на запись
            
            Console.WriteLine("Hello World!");
            Console.WriteLine("Размер: "+fs_nand.Length);
            // Always adds one page, so an exact multiple of 2048 bytes still counts an extra page;
            // e.g. 4096 bytes gives 3, 4097 gives 3.
            long pages_count=(fs_nand.Length / 2048) + 1;
            Console.WriteLine("Страниц: " + pages_count);
            Console.WriteLine("Номер блока UBL: 1 (0x20000)");
            Console.WriteLine("Номер блока U-BOOT: 2 (0x40000)");
            Console.WriteLine("Номер страницы U-BOOT: 1");

            // создаем нулевой буфер заголовка
            for (int i=0;i<2048;i++) b_buf[i]=0x00;

            // формируем первую страницу (2048) заголовка

            b_buf[0] = 0x00; b_buf[1] = 0x4c; b_buf[2] = 0x42; b_buf[3] = 0x55;
            b_buf[4] = 0x00;      // Анонс старт-бута
            b_buf[5] = 0x00;
            b_buf[6] = 0x08;      // данные для 4bit 512
            b_buf[7] = 0xc1;

            // Page count stored little-endian, low byte first, in bytes 8 to 11.
            b_buf[8] = (byte)pages_count;          // размер
            b_buf[9] = (byte)(pages_count >> 8);
            b_buf[10] = (byte)(pages_count >> 16);
            b_buf[11] = (byte)(pages_count >> 24);
            
            // Block and page numbers use the same little-endian 32-bit layout, bytes 12 to 19.
            b_buf[12] = (byte)(block_number); // номер блока бутлодера
            b_buf[13] = (byte)(block_number>> 8);
            b_buf[14] = (byte)(block_number >> 16);
            b_buf[15] = (byte)(block_number >> 24);
            
            b_buf[16] = (byte)(page_number);        // номер страницы
            b_buf[17] = (byte)(page_number >> 8);
            b_buf[18] = (byte)(page_number >> 16);
            b_buf[19] = (byte)(page_number >> 24);
            
            b_buf[20] = 0x00; b_buf[21] = 0x00; b_buf[22] = 0x08; b_buf[23] = 0xc1;

            // Header fills one whole 2048-byte page so the image body starts on the next page
            // boundary.
            fs_nand_out.Write(b_buf, 0, 2048);       // выводим заголовок в выход. файл

            // выводим основное тело в выход. файл
            byte[] buf = new byte[fs_nand.Length];
            // A single Read may return fewer bytes than requested; the return value is not
            // checked, and the cast limits the image to int range.
            fs_nand.Read(buf, 0, (int)fs_nand.Length);
            fs_nand_out.Write(buf, 0 , (int)fs_nand.Length);

            
            fs_nand.Close();        // закрываем входящий файл
            fs_nand_out.Close();    // закрываем выходящий файл

            Console.Write("Press any key to continue . . . ");
            Console.ReadKey(true);
            
        }
    }
}
