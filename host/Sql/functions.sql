-- Stored procedures that the repositories call by name (CommandType.StoredProcedure), written as PostgreSQL
-- functions with the same names and parameters. Run at every start.
SELECT 1;

-- Data sync and tenant set-up: the LDI data set that segmented info reads (DataSets.Code = the view): one row per
-- evaluated person ("Id") of a tenant, with the results of the person's latest evaluation.
CREATE OR REPLACE VIEW ldi_person_evaluations AS
SELECT DISTINCT ON ("TenantId", "CandidatClientId") "CandidatClientId" AS "Id", "TenantId", "Id" AS "EvaluationId", "EvaluatedOn",
    "FinalResultId", "SystemResultId", "UserResultId"
FROM "Evaluations" WHERE NOT "IsDeleted" AND "CandidatClientId" IS NOT NULL
ORDER BY "TenantId", "CandidatClientId", "EvaluatedOn" DESC, "Id" DESC;
