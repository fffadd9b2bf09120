-- Stored procedures that the repositories call by name (CommandType.StoredProcedure), written as PostgreSQL
-- functions with the same names and parameters. Run at every start.
SELECT 1;

-- Data sync and tenant set-up: the LDI data set that segmented info reads (DataSets.Code = the view), one row per
-- evaluated person ("Id") and evaluation, with the evaluation's results.
CREATE OR REPLACE VIEW ldi_person_evaluations AS
SELECT "CandidatClientId" AS "Id", "TenantId", "Id" AS "EvaluationId", "EvaluatedOn", "FinalResultId", "SystemResultId", "UserResultId"
FROM "Evaluations" WHERE NOT "IsDeleted" AND "CandidatClientId" IS NOT NULL;
