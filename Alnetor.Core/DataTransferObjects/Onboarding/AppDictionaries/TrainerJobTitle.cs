
/*
 * Job title dictionary entry whose Name override returns JobTitle, so anything reading Name gets
 * the title.
 */
namespace Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries
{
    public class TrainerJobTitle : AppDictionaryBase
    {
        public string JobTitle { get; set; }

        public string JobTitlePlural { get; set; }

        public int OrderField { get; set; }

        public override string Name => JobTitle;
    }
}
