/*
 * Runs each of four data categories through its own handler in a fixed three-step pipeline: fetch
 * the payload, convert it, then save the converted result. Each public method awaits the steps in
 * order, and each step's output is the next step's input. Nothing here catches exceptions, so if a
 * step throws, the later steps never run and the exception reaches the caller. The handlers are
 * public, writable fields set to concrete implementations, so a caller can replace one before
 * calling its method.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries;
using Alnetor.Core.DataTransferObjects.Trainers;
using Alnetor.Core.DataTransferObjects.SavingsGroups;
using Alnetor.Core.Database.Models.OnBoarding;
using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.DataTransferObjects.DataFieldScreens;

namespace Alnetor.Core.Services.Synchronization.Download
{
    public class DownloadService : IDownloadService
    {
        /// <summary>
        /// The type arguments of each handler fix what Download returns and what ConvertResult
        /// produces, so a replacement handler must keep the same pair.
        /// </summary>
        public IDownloadHandler<AppDictionariesDto, List<AppDictionary>> AppDownloadHandler = new AppDictionaryDownloadHandler();
        public IDownloadHandler<TrainerListDto, List<Trainer>> TrainerDownloadHandler = new TrainerDownloadHandler();
        public IDownloadHandler<SavingsGroupsDto, GroupsHolder> GroupsDownloadHandler = new GroupsDownloadHandler();
        public IDownloadHandler<ScreensDto, ScreenDefinitionHolder> ScreenDefinitionDownloadHandler = new ScreenDefinitionDownloadHandler();

        /// <summary>
        /// Steps must stay in this order, since the save step can only take a converted result.
        /// </summary>
        public async Task AppDictionariesDownload()
        {
            var result = await AppDownloadHandler.Download();
            var converted = await AppDownloadHandler.ConvertResult(result);
            await AppDownloadHandler.SaveDownloadResult(converted);
        }

        public async Task TrainerDownload()
        {
            var result = await TrainerDownloadHandler.Download();
            var converted = await TrainerDownloadHandler.ConvertResult(result);
            await TrainerDownloadHandler.SaveDownloadResult(converted);
        }

        public async Task GroupsDownload()
        {
            var result = await GroupsDownloadHandler.Download();
            var convertedGroups = await GroupsDownloadHandler.ConvertResult(result);
            await GroupsDownloadHandler.SaveDownloadResult(convertedGroups);
        }

        public async Task ScreenDefinitionDownload()
        {
            var result = await ScreenDefinitionDownloadHandler.Download();
            var convertedScreens = await ScreenDefinitionDownloadHandler.ConvertResult(result);
            await ScreenDefinitionDownloadHandler.SaveDownloadResult(convertedScreens);
        }

    }
}
