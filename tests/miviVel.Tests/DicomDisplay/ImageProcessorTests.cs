/*
 * Tests the brightness and contrast processors, stepped through their view models' Increase and
 * Decrease commands. Pixels are 32-bit values with alpha in the top byte, and results are compared
 * byte by byte. Brightness adds its step count to each colour channel, clamps at 0xFF and keeps
 * alpha; Reset restores pass-through. Contrast moves channels away from 0x80 when raised and
 * toward it when lowered.
 */
using System;
using DicomDisplayPlugin.Services.ImageProcessors;
using DicomDisplayPlugin.ViewModels;
using Xunit;

namespace miviVel.Tests.DicomDisplay
{
    public class ImageProcessorTests
    {
        /// <summary>
        /// On a little-endian machine the bytes come lowest first: blue, green, red, alpha.
        /// </summary>
        private static byte[] Channels(uint pixel) => BitConverter.GetBytes(pixel);

        [Fact]
        public void BrightnessStepsShiftEachColourChannelAndClamp()
        {
            var processor = new BrightnessProcessor();
            var viewModel = new BrightnessProcessorViewModel(processor);
            for (var i = 0; i < 20; i++)
            {
                viewModel.IncreaseCommand.Execute(null);
            }
            viewModel.DecreaseCommand.Execute(null);
            // Twenty increases and one decrease leave a brightness of 19.
            Assert.Equal(19, viewModel.Brightness);

            var pixels = processor.Process(new uint[] { 0xFF102030, 0x80F5F5F5 });
            // Each colour channel gains 19 (0x13): 0x30→0x43, 0x20→0x33, 0x10→0x23; alpha 0xFF is
            // kept.
            Assert.Equal(new byte[] { 0x43, 0x33, 0x23, 0xFF }, Channels(pixels[0]));
            // 0xF5 + 19 = 264 exceeds 0xFF, so every colour channel clamps to 0xFF, while alpha
            // 0x80 stays.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0x80 }, Channels(pixels[1]));

            processor.Reset();
            Assert.False(processor.Changed);
            Assert.Equal(new uint[] { 0xFF102030 }, processor.Process(new uint[] { 0xFF102030 }));
        }

        [Fact]
        public void ContrastPushesChannelsAwayFromMidGrey()
        {
            var processor = new ContrastProcessor();
            var viewModel = new ContrastProcessorViewModel(processor);
            for (var i = 0; i < 50; i++)
            {
                viewModel.IncreaseCommand.Execute(null);
            }
            var up = Channels(processor.Process(new uint[] { 0xFF4080C0 })[0]);
            // Blue 0xC0 is pushed above itself and red 0x40 below itself, away from the middle.
            Assert.True(up[0] > 0xC0 && up[2] < 0x40);

            processor.Reset();
            for (var i = 0; i < 50; i++)
            {
                viewModel.DecreaseCommand.Execute(null);
            }
            var down = Channels(processor.Process(new uint[] { 0xFF4080C0 })[0]);
            // Lowered contrast pulls blue 0xC0 toward 0x80 without crossing it and lifts red above
            // 0x40.
            Assert.True(down[0] < 0xC0 && down[0] > 0x80 && down[2] > 0x40);
            Assert.Equal(0xFF, down[3]);
        }
    }
}
