/*
 * Loads a poll that still has unanswered questions from the local database, and records the
 * client's answers. GetInterview runs its queries in order: one poll, then that poll's unanswered
 * questions, then each question's answer options. A null from either list query makes the whole
 * call return null. SetAnswer inserts an answer row under a new id one below the current minimum.
 * Question and Interview are plain holders filled by the Read helpers and by GetInterview.
 */
using System;
using System.Collections.Generic;

namespace Evlelor.Core
{
	public class Question
	{
		public Question ()
		{
		}

		public int Id { get; set; }

		public String Text { get; set; }

		public List<KeyValuePair<int , String>> Answers{ get; set; }
	}


	public class Interview
	{
		public Interview ()
		{
		}

		public int Id { get; set; }

		public String Name { get; set; }

		public List<Question> Questions { get; set; }
		
	}


	public class InterviewController
	{

		public InterviewController(){

		}

		/// <summary>
		/// Возвращает опрос, для которого есть неотвеченные пользователем вопросы. Первый попавшийся
		/// </summary>
		public static Interview GetInterview(){

			// Picks a poll whose question count exceeds the number of answer rows for its
			// questions; for example, 3 questions and 2 answers gives 1 > 0. Without ORDER BY, the
			// first match is whichever row the database returns.
			string query = 	@"SELECT * 
				 FROM poll as p
				 WHERE (( 
				 	(SELECT count(*) 
				     FROM poll_question
					 WHERE idPoll = p.idPoll) - 
					(SELECT count(*)
					 FROM poll_client_answer
					 WHERE idPollQuestion IN 
				     	(SELECT idPollQuestion
				         FROM poll_question 
				         WHERE idPoll = p.idPoll))) > 0 ) 
				 LIMIT 1;";

			Interview result = DBManager.GetOject<Interview> (query, ReadInterviewObject);
			if (result != null) {

				// Keeps only the questions of the chosen poll that have no answer row yet; the id
				// is an int, so only digits enter the SQL text.
				query = @"SELECT * 
						  FROM poll_question
						  WHERE idPoll = " + result.Id + @" AND 
									idPollQuestion NOT IN (
										SELECT idPollQuestion
										FROM poll_client_answer)";

				List<Question> questions = DBManager.GetOjectList<Question> (query, ReadQuestionObject);

				if (questions != null) {
					result.Questions = questions;

					foreach (var question in result.Questions) {
						query = @"SELECT *
								  FROM poll_answer 
								  WHERE idPollQuestion = " + question.Id;
						List<KeyValuePair<int,String>> answers = DBManager.GetOjectList<KeyValuePair<int,String>>(query, delegate(System.Data.Common.DbDataReader reader) {
							int idPollAnswer = int.Parse (reader ["idPollAnswer"].ToString ());
							string text = reader ["text"].ToString ();
							return new KeyValuePair<int,string>(idPollAnswer,text);
						});
						if (answers != null) {
							question.Answers = answers;
						} else {
							// A missing answer list drops the whole interview rather than
							// returning one with a question that has no options.
							return null;
						}

					}
				} else {
					return null;
				}
			}

			return result;
		}

		public static void SetAnswer(int idQuestion, int idAnswer){
			
			// New ids count downward from the smallest existing one: a minimum of -3 gives -4, an
			// empty table gives -1, and unparsable text gives -1 through value 0.
			string query = @"SELECT min(idPollClientAnswer) FROM poll_client_answer";
			string idStr = DBManager.GetScalar (query);
			if (idStr == null || idStr == string.Empty)
				idStr = "-1";
			else {
				int value = 0;
				int.TryParse (idStr, out value);
				value--;
				idStr = value.ToString ();
			}

			query = @"INSERT INTO poll_client_answer (idPollClientAnswer, 
														  idPollQuestion, 
														  idPollAnswer, 
														  idClient) 
												 VALUES (@idPollClientAnswer,
														 @idPollQuestion,
														 @idPollAnswer,
														 @idClient)";

			Dictionary<string, object> dict = new Dictionary<string, object> ();
			dict.Add("@idPollClientAnswer", idStr);
			dict.Add ("@idPollQuestion", idQuestion);
			dict.Add ("@idPollAnswer", idAnswer);
			dict.Add ("@idClient", ClientService.ClientId);

			DBManager.Execute (query, dict, false);

		}
		#region Read

		/// <summary>
		/// int.Parse throws when the id column holds non-numeric text, and the same holds in
		/// ReadQuestionObject.
		/// </summary>
		static Interview ReadInterviewObject(System.Data.Common.DbDataReader reader){
			return new Interview () {
				Id = int.Parse (reader ["idPoll"].ToString ()),
				Name = reader ["name"].ToString ()
			};
		}

		static Question ReadQuestionObject(System.Data.Common.DbDataReader reader){
			return new Question () {
				Id = int.Parse (reader ["idPollQuestion"].ToString ()),
				Text = reader ["text"].ToString ()
			};
		}

		#endregion

	}
}
